namespace BRAVANIA.Equipment.Operation;

/// <summary>
/// 表示一次操作动作是否允许执行，以及不允许时的原因。
/// </summary>
/// <param name="Allowed">操作是否允许执行。</param>
/// <param name="ReasonCode">执行结果原因代码。</param>
/// <param name="Message">执行结果说明。</param>
public sealed record OperationDecision(
    bool Allowed,
    OperationDecisionReasonCode ReasonCode,
    string Message)
{
    /// <summary>
    /// 创建允许执行的操作决策。
    /// </summary>
    /// <param name="reasonCode">执行结果原因代码。</param>
    /// <param name="message">执行结果说明。</param>
    /// <returns>允许执行的操作决策。</returns>
    public static OperationDecision Allow(OperationDecisionReasonCode reasonCode, string message)
    {
        // Allowed comes from the factory used, not from reasonCode. Callers should test Allowed
        // and not infer the outcome from the code.
        return new OperationDecision(true, reasonCode, message);
    }

    /// <summary>
    /// 创建拒绝执行的操作决策。
    /// </summary>
    /// <param name="reasonCode">执行结果原因代码。</param>
    /// <param name="message">执行结果说明。</param>
    /// <returns>拒绝执行的操作决策。</returns>
    public static OperationDecision Deny(OperationDecisionReasonCode reasonCode, string message)
    {
        // Any reason code may be paired with a denial. The gate, for example, uses
        // DeniedByUnsupportedCommand for policy failures.
        return new OperationDecision(false, reasonCode, message);
    }
}
