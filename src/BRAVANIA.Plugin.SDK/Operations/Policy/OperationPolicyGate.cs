/*
 * Gives callers one entry point for policy decisions that tolerates a missing or failing policy
 * service.
 */
using BRAVANIA.Equipment.Operation;

namespace BRAVANIA.Plugin.SDK;

/// <summary>基础设备与插件流程共享的设备操作允许/拒绝判定入口。</summary>
public static class OperationPolicyGate
{
    /// <summary>
    /// 评估指定设备操作是否允许：未装配操作策略服务时按允许处理，
    /// 装配后返回策略服务给出的允许/拒绝枚举决策。
    /// </summary>
    /// <param name="policyService">设备操作允许/拒绝策略服务；为 <see langword="null"/> 时按允许处理。</param>
    /// <param name="command">设备操作命令。</param>
    /// <param name="source">操作来源。</param>
    /// <returns>允许/拒绝枚举决策；策略服务抛错时返回拒绝决策。</returns>
    public static OperationDecision Evaluate(IOperationPolicyService? policyService, OperationCommand command, CommandSource source = CommandSource.Hmi)
    {
        // With no service registered every command is allowed, so callers that skip policy setup
        // are never blocked.
        if (policyService is null)
        {
            return OperationDecision.Allow(OperationDecisionReasonCode.Allowed, "允许执行。");
        }

        try
        {
            return policyService.CanExecute(command, source);
        }
        catch (Exception ex)
        {
            // Any exception from CanExecute, including one from reading the blackboard, becomes a
            // deny that carries the exception message, with DeniedByUnsupportedCommand as the code
            // whatever the cause.
            return OperationDecision.Deny(OperationDecisionReasonCode.DeniedByUnsupportedCommand, $"操作策略评估失败，按拒绝处理：{ex.Message}");
        }
    }
}
