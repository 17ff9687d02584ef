namespace BRAVANIA.Plugin.SDK;

/// <summary>生产批次：计划、完成与不良数量及派生的剩余数量和进度。</summary>
public sealed class ProductionLot
{
    /// <summary>批次唯一 key。</summary>
    public required string LotId { get; init; }
    /// <summary>计划数量。</summary>
    public int PlannedQuantity { get; init; }
    /// <summary>已合格完成数量。</summary>
    public int CompletedQuantity { get; set; }
    /// <summary>不良数量。</summary>
    public int DefectQuantity { get; set; }
    /// <summary>生产阶段。</summary>
    public ProductionStage Stage { get; set; }
    /// <summary>批次开始时间。</summary>
    public DateTime StartTime { get; init; } = DateTime.Now;
    /// <summary>剩余待生产数量，按计划数量减已完成数量计算。</summary>
    public int RemainingQuantity => Math.Max(0, PlannedQuantity - CompletedQuantity);
    /// <summary>生产进度百分比；计划数量为零时为零。</summary>
    public double ProgressPercent => PlannedQuantity > 0 ? Math.Min(100.0, CompletedQuantity * 100.0 / PlannedQuantity) : 0;
}
