namespace BRAVANIA.Equipment.Operation;

/// <summary>设备操作边界之外的命令被拒。原因码枚举（operationability.md §8.5、§9；设备操作边界，operation.md §4.2）。</summary>
public static class EquipmentOperationDeniedCodes
{
    /// <summary>操作范围与另一设备操作冲突（占用）。</summary>
    public const string EquipmentBusy = "EquipmentBusy";
    /// <summary>操作范围内含危险步（如 MES 无 MANUAL 权限发设备操作）。</summary>
    public const string DeniedByOperationMode = "DeniedByOperationMode";
    /// <summary>控制权未满足。</summary>
    public const string DeniedByControlAuthority = "DeniedByControlAuthority";
    /// <summary>设备状态不允许（主机 LINE 关、报警闸门、未 IDLE、主轴未稳态等）。</summary>
    public const string DeniedByEquipmentState = "DeniedByEquipmentState";
    /// <summary>存在阻止自动的急停/盲区/报警等硬阻止（PART_UNDER_SAFETY_VIOLATION 不冒泡时）。</summary>
    public const string DeniedByBlockingAlarm = "DeniedByBlockingAlarm";
    /// <summary>硬门被拒。</summary>
    public const string DeniedBySafetyViolation = "DeniedBySafetyViolation";
    /// <summary>关键参数被锁（如当前品种气密冻结值）。枚举不同于设备故障 fault code。</summary>
    public const string DeniedByLockedControl = "DeniedByLockedControl";
    /// <summary>License / 有效期不满足。</summary>
    public const string DeniedByLicense = "DeniedByLicense";
    /// <summary>腔室 Action 未配置。</summary>
    public const string ChamberActionNotConfigured = "ChamberActionNotConfigured";
    /// <summary>流程项目引用的设备/模块未就绪。</summary>
    public const string FlowProjectNotReady = "FlowProjectNotReady";
}
