/*
 * Enumerates equipment states, abort reasons and driver statuses.
 */
namespace BRAVANIA.Equipment.States;

/// <summary>设备状态。</summary>
public enum EquipmentState
{
    Idle,
    Running,
    Paused,
    Aborted,
    Resetting
}

/// <summary>中止原因。</summary>
public enum AbortReason
{
    None
}

/// <summary>驱动状态。</summary>
public enum DriverStatus
{
}
