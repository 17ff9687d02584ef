namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 生产作业请求。
/// </summary>
public sealed record ProdJob
{
    /// <summary>显式命令 ID；不派生且不自动去重。</summary>
    public required string CommandId { get; init; }
    /// <summary>业务作业、工单或生产指令 ID。</summary>
    public required string JobId { get; init; }
    /// <summary>业务工单 ID。</summary>
    public required string WorkOrderId { get; init; }
    /// <summary>批次或单件流 key。</summary>
    public required string LotId { get; init; }
    /// <summary>按最终 PPS 正规顺序（阶段/工位软升序）排列的生产物品；不得为 null，不得为空序列。</summary>
    public required IReadOnlyList<ProdItem> Items { get; init; }
    /// <summary>已解析的精确 ProcessVersion；不是业务工艺。</summary>
    public required Guid ProcessVersionId { get; init; }
    /// <summary>已解析的精确 Recipe 身份。</summary>
    public required Guid RecipeId { get; init; }
    /// <summary>已解析的精确正整数配方版本。</summary>
    public required int RecipeVersionNo { get; init; }
    /// <summary>仅按 Slot Id 忽略大小写匹配，传入前由调用方标准化并解析。</summary>
    public required IReadOnlyDictionary<string, string> RecipeOverrides { get; init; }
    /// <summary>把该作业绑定到精确设备的 EquipmentRef；空白表示不绑定具体设备。</summary>
    public required string EquipmentRef { get; init; }
    /// <summary>把该作业绑定到精确能力层角色上下文的 CapabilityRef；空白表示不绑定该精确角色上下文。</summary>
    public required string CapabilityRef { get; init; }
    /// <summary>作业启动方式；仅 Immediate 可向 Flow.Start 透传。</summary>
    public required ProdStart Start { get; init; }
    /// <summary>立即流程启动优先级；默认 0。</summary>
    public int Priority { get; init; }
    /// <summary>作业级关联 ID 契约；不派生且不用于去重。</summary>
    public required string CorrelationId { get; init; }
    /// <summary>审计身份，由 Application 的可信调用者连接提供。</summary>
    public required string StartedBy { get; init; }
    /// <summary>审计来源。</summary>
    public required string StartSource { get; init; }
}
