namespace BRAVANIA.Equipment.Operation;

/// <summary>操作策略服务，负责在给定命令与来源下评估机台操作是否允许执行。</summary>
public interface IOperationPolicyService
{
    /// <summary>评估指定操作命令是否允许执行。</summary>
    /// <param name="command">操作命令。</param>
    /// <param name="source">命令来源。</param>
    /// <returns>带允许/拒绝结果与拒绝原因的决策。</returns>
    OperationDecision CanExecute(OperationCommand command, CommandSource source);

    /// <summary>确保指定操作命令允许执行；不允许时抛出异常。</summary>
    /// <param name="command">操作命令。</param>
    /// <param name="source">命令来源。</param>
    void EnsureCanExecute(OperationCommand command, CommandSource source);
}
