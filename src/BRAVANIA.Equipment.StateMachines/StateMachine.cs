/*
 * Lock-guarded state machine with string triggers. Configure fills a (state, trigger) table, and
 * Fire looks up the current state's entry under the lock, throwing if none exists. StateChanged is
 * raised after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRAVANIA.Equipment.Exceptions;

namespace BRAVANIA.Equipment.StateMachines;

public class StateMachine<TState> : IStateMachine<TState> where TState : struct, Enum
{
    private readonly Dictionary<(TState From, string Trigger), TState> _transitions = new();
    private readonly object _lock = new();
    private TState _currentState;

    public StateMachine(TState initialState)
    {
        _currentState = initialState;
    }

    public TState CurrentState
    {
        get
        {
            lock (_lock)
            {
                return _currentState;
            }
        }
    }

    public event EventHandler<StateChangedEventArgs<TState>>? StateChanged;

    /// <summary>
    /// Writes without taking _lock; a repeated (from, trigger) pair replaces the earlier target.
    /// </summary>
    public void Configure(TState from, string trigger, TState to)
    {
        if (string.IsNullOrEmpty(trigger))
        {
            throw new ArgumentException("Trigger 不能为空", nameof(trigger));
        }

        _transitions[(from, trigger)] = to;
    }

    /// <summary>
    /// Scans every entry and ignores trigger names; for example, with the equipment table, Idle is
    /// reachable from Running through either Complete or Stop.
    /// </summary>
    public bool CanTransition(TState target)
    {
        lock (_lock)
        {
            return _transitions.Any(kv => EqualityComparer<TState>.Default.Equals(kv.Key.From, _currentState)
                                          && EqualityComparer<TState>.Default.Equals(kv.Value, target));
        }
    }

    public void Fire(string trigger)
    {
        TState oldState;
        TState newState;
        lock (_lock)
        {
            if (!_transitions.TryGetValue((_currentState, trigger), out newState))
            {
                // The state stays unchanged when no entry matches.
                throw new InvalidStateTransitionException(_currentState, trigger);
            }

            oldState = _currentState;
            _currentState = newState;
        }

        StateChanged?.Invoke(this, new StateChangedEventArgs<TState>(oldState, newState, trigger));
    }
}
