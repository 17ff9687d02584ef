namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 生产域操作员命令受理状态。
/// </summary>
public sealed record ProductionOperatorResult(
    bool Accepted,
    string Message,
    string? ReasonCode = null);
