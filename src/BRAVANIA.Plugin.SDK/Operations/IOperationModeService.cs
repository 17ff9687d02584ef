using BRAVANIA.Equipment.Operation;

namespace BRAVANIA.Plugin.SDK;

/// <summary>操作模式服务，负责切换生产、维护与工程模式。</summary>
public interface IOperationModeService
{
    /// <summary>获取当前操作模式。</summary>
    OperationMode CurrentMode { get; }

    /// <summary>切换到指定操作模式。</summary>
    /// <param name="targetMode">目标操作模式。</param>
    /// <param name="cancellationToken">取消令牌。</param>
    /// <returns>切换决策，表示是否允许以及原因。</returns>
    Task<OperationDecision> SwitchModeAsync(OperationMode targetMode, CancellationToken cancellationToken = default);
}
