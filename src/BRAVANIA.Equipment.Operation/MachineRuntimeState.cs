using BRAVANIA.Equipment.States;

namespace BRAVANIA.Equipment.Operation;

/// <summary>
/// 机台运行状态（发布在平台黑板上，供操作策略读取）。
/// </summary>
/// <param name="EquipmentState">设备状态。</param>
/// <param name="OperationMode">操作模式。</param>
/// <param name="ControlAuthority">控制权快照。</param>
/// <param name="HasSafetyViolation">是否存在安全违规。</param>
/// <param name="HasBlockingAlarm">是否存在阻塞报警。</param>
/// <param name="MotionRuntimeReady">运动控制是否完成初始化。</param>
public sealed record MachineRuntimeState(
    EquipmentState EquipmentState,
    OperationMode OperationMode,
    CtrlAuthoritySnapshot ControlAuthority,
    bool HasSafetyViolation,
    bool HasBlockingAlarm,
    bool MotionRuntimeReady);
