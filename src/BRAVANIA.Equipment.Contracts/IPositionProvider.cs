namespace BRAVANIA.Equipment.Models;

/// <summary>
/// 设备位置点的统一读取抽象。
/// </summary>
public interface IPositionProvider
{
    /// <summary>所属机种编号。</summary>
    string MachineId { get; }

    /// <summary>全部位置点快照。</summary>
    IReadOnlyList<EquipmentPosition> GetPositions();
}
