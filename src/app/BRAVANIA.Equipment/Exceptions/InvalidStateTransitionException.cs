using System;

namespace BRAVANIA.Equipment.Exceptions;

/// <summary>
/// 当设备在当前状态下收到不被允许的触发器时抛出。
/// <para>
/// 比起早期版本中使用 <see cref="System.InvalidOperationException"/> 携带英文消息的实现，
/// 这个类型化异常让状态机、Web/WPF/Serial 命令编排层能够精准捕获
/// "非法状态迁移"这一类可预期错误，并给出中文上下文（当前状态 + 触发器），
/// 避免被当成"设备未初始化"等误判。
/// </para>
/// </summary>
public sealed class InvalidStateTransitionException : InvalidOperationException
{
    /// <summary>当前状态的字符串形式。</summary>
    public string CurrentState { get; }

    /// <summary>被拒绝的触发器的字符串形式。</summary>
    public string Trigger { get; }

    /// <summary>构造异常；保证 <see cref="CurrentState"/> 与 <see cref="Trigger"/> 始终非空字符串。</summary>
    public InvalidStateTransitionException(object currentState, string trigger)
        : base($"状态 '{currentState}' 下不允许触发器 '{trigger}'。")
    {
        // The base message interpolates the raw values, where null renders as empty text. The
        // properties also map null to an empty string, so callers never see null.
        CurrentState = currentState?.ToString() ?? string.Empty;
        Trigger = trigger ?? string.Empty;
    }
}
