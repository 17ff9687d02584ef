using BRAVANIA.Core;
using BRAVANIA.Core.Alarms;

namespace BRAVANIA.Equipment.Operation;

/// <summary>
/// 表示操作策略拒绝执行操作命令。
/// </summary>
public sealed class OperationPolicyDeniedException : BravaniaException
{
    /// <summary>
    /// 初始化操作策略拒绝异常。
    /// </summary>
    /// <param name="command">被拒绝的操作命令。</param>
    /// <param name="decision">操作策略决策。</param>
    public OperationPolicyDeniedException(OperationCommand command, OperationDecision decision)
        : base(PlatformRuleCatalog.OperationDenied, $"操作拒绝：{command}，原因：{decision.Message}")
    {
        // The text only embeds decision.Message. Decision is kept whole so handlers can read
        // ReasonCode without parsing the message.
        Command = command;
        Decision = decision;
    }

    /// <summary>
    /// 获取被拒绝的操作命令。
    /// </summary>
    public OperationCommand Command { get; }

    /// <summary>
    /// 获取操作策略决策。
    /// </summary>
    public OperationDecision Decision { get; }
}
