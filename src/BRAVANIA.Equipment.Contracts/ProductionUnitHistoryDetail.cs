using System;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 单元历史详情，只承载跨生产仓储的稳定历史快照。
/// </summary>
public sealed record ProductionUnitHistoryDetail(
    string UnitId,
    string GeneratedSerialNumber,
    string? ScannedSerialNumber,
    string LoadPortKey,
    int SlotNo,
    string Result,
    DateTimeOffset RegisteredAt,
    DateTimeOffset? StartedAt,
    DateTimeOffset? EndedAt);
