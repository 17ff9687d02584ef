/*
 * Fluent interface for declaring allowed transitions; Allow returns the builder so calls can be
 * chained.
 */
namespace BRAVANIA.Equipment.StateMachines;

/// <summary>转换配置器。</summary>
public interface ITransitionBuilder<TState, TTrigger>
    where TState : struct, Enum
    where TTrigger : struct, Enum
{
    ITransitionBuilder<TState, TTrigger> Allow(TState from, TTrigger trigger, TState to);
}
