namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 生产作业受理结果。
/// </summary>
public sealed record ProdResult(
    /// <summary>是否已成功接受作业。</summary>
    bool Accepted,
    /// <summary>业务作业、工单或生产指令 ID。</summary>
    string JobId,
    /// <summary>本次受理创建的 FlowRun 标识。</summary>
    Guid? FlowRunId = null,
    /// <summary>由 FlowRun 派生且稳定的 ProcessRun 标识。</summary>
    Guid? ProcessRunId = null,
    /// <summary>作业生命周期状态。</summary>
    ProdJobStatus Status = ProdJobStatus.Failed,
    /// <summary>稳定失败原因代码；成功时为 null。</summary>
    string? ReasonCode = null,
    /// <summary>面向调用方的错误摘要。</summary>
    string? Reason = null);
