namespace BRAVANIA.Equipment.Operation;

/// <summary>
/// 表示操作策略输入或评估的机器可判定原因代码。
/// </summary>
public enum OperationDecisionReasonCode
{
    /// <summary>
    /// 不支持的未知操作命令。
    /// </summary>
    DeniedByUnsupportedCommand,

    /// <summary>
    /// 锁定控制权拒绝操作。
    /// </summary>
    DeniedByLockedControl,

    /// <summary>
    /// 控制权拒绝操作。
    /// </summary>
    DeniedByControlAuthority,

    /// <summary>
    /// 阻塞报警拒绝操作。
    /// </summary>
    DeniedByBlockingAlarm,

    /// <summary>
    /// 基础设施未就绪拒绝操作。
    /// </summary>
    DeniedByInfrastructure,

    /// <summary>
    /// 安全违规拒绝操作。
    /// </summary>
    DeniedBySafetyViolation,

    /// <summary>
    /// 设备状态拒绝操作。
    /// </summary>
    DeniedByEquipmentState,

    /// <summary>
    /// 操作模式拒绝操作。
    /// </summary>
    DeniedByOperationMode,

    /// <summary>
    /// 允许执行。
    /// </summary>
    Allowed,

    /// <summary>
    /// 急停绕过所有门禁。
    /// </summary>
    EmergencyBypass,
}
