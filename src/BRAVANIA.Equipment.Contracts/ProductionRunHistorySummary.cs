using System;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 批次历史列表摘要，只承载跨生产仓储的稳定历史快照。
/// </summary>
public sealed record ProductionRunHistorySummary(
    string JobId,
    string WorkOrderId,
    string LotId,
    string ProductName,
    Guid RecipeId,
    int RecipeVersionNo,
    string RecipeName,
    int PlannedQuantity,
    int CompletedQuantity,
    int GoodQuantity,
    int DefectQuantity,
    DateTimeOffset StartedAt,
    DateTimeOffset? EndedAt,
    string Status);
