namespace BRAVANIA.Equipment.StateMachines;

/// <summary>
/// 按 (状态, 触发器) 迁移的状态机。
/// </summary>
/// <typeparam name="TState">状态枚举。</typeparam>
public interface IStateMachine<TState> where TState : struct, Enum
{
    /// <summary>当前状态。</summary>
    TState CurrentState { get; }

    /// <summary>状态迁移后触发。</summary>
    event EventHandler<StateChangedEventArgs<TState>>? StateChanged;

    /// <summary>登记迁移。</summary>
    void Configure(TState from, string trigger, TState to);

    /// <summary>当前状态能否迁移到 <paramref name="target"/>。</summary>
    bool CanTransition(TState target);

    /// <summary>触发迁移；当前状态不允许该触发器时抛出。</summary>
    void Fire(string trigger);
}
