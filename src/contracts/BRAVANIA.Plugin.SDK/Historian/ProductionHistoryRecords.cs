/*
 * Declares two immutable records: production counts with nullable cycle timings in milliseconds,
 * and a query bounded by a From–To time range.
 */
namespace BRAVANIA.Plugin.SDK;

public sealed record ProductionUnitStatistics(
    long Completed,
    long Good,
    long Defect,
    long Unknown,
    long CycleCount,
    double? CurrentCycleMs,
    double? AverageCycleMs,
    double? MinCycleMs,
    double? MaxCycleMs);

/// <summary>
/// When omitted, LotId, JobId and SerialNumber default to null and MaxCount defaults to 500.
/// </summary>
public sealed record ProductionHistoryQuery(
    DateTimeOffset From,
    DateTimeOffset To,
    string? LotId = null,
    string? JobId = null,
    string? SerialNumber = null,
    int MaxCount = 500);
