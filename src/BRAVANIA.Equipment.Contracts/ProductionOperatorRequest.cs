using BRAVANIA.Equipment.Operation;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 生产域内部操作员命令请求。
/// </summary>
public sealed record ProductionOperatorRequest(
    ProductionOperatorCommand Command,
    CommandSource Source,
    string RequestedBy);
