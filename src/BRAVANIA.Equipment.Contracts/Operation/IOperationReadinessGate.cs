namespace BRAVANIA.Equipment.Operation;

/// <summary>操作就绪门禁，聚合基础设施与运动就绪状态判断操作是否可执行。</summary>
public interface IOperationReadinessGate
{
    /// <summary>
    /// 获取一个值，表示基础设施与运动就绪状态是否允许真机操作。
    /// </summary>
    bool IsReady { get; }

    /// <summary>
    /// 获取不就绪原因；就绪时为 null。
    /// </summary>
    string? Reason { get; }
}
