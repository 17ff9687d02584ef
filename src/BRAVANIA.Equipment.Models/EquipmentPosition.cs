namespace BRAVANIA.Equipment.Models;

/// <summary>设备位置。</summary>
public sealed class EquipmentPosition;
