namespace BRAVANIA.Equipment.Maintenance;

/// <summary>硬件使用计数器定义。</summary>
public sealed class HardwareUsageCounterDefinition;

/// <summary>硬件使用计数器快照。</summary>
public sealed class HardwareUsageCounterSnapshot;
