/*
 * Enum-keyed device state machine whose subclass declares its allowed transitions in Configure,
 * which the constructor calls once through a private builder that writes into the transition
 * table. Fire looks up the (current state, trigger) pair and runs the rejection, guard, exit and
 * enter hooks inside one lock, then raises Changed after releasing it. SyncState overwrites the
 * current state directly, bypassing the table, hooks and event.
 */
using System.Collections.Generic;

namespace BRAVANIA.Equipment.StateMachines;

public abstract class DeviceStateMachine<TState, TTrigger> : IDeviceStateMachine
    where TState : struct, Enum
    where TTrigger : struct, Enum
{
    private TState _current;
    /// <summary>
    /// Keyed by (from, trigger), so each pair has at most one destination; a later Allow for the
    /// same pair replaces the earlier target.
    /// </summary>
    private readonly Dictionary<(TState From, TTrigger Trigger), TState> _transitions = new();
    private readonly object _gate = new();

    protected abstract void Configure(ITransitionBuilder<TState, TTrigger> transitions);

    protected DeviceStateMachine(string machineId, string domain, string displayName, TState initialState)
    {
        if (string.IsNullOrWhiteSpace(machineId)) throw new ArgumentException("MachineId 不能为空", nameof(machineId));
        if (string.IsNullOrWhiteSpace(domain)) throw new ArgumentException("Domain 不能为空", nameof(domain));
        MachineId   = machineId;
        Domain      = domain;
        DisplayName = string.IsNullOrWhiteSpace(displayName) ? machineId : displayName;
        _current    = initialState;
        // Configure is a virtual call from the base constructor, so it runs before the subclass
        // constructor body and cannot see fields that body would set.
        Configure(new TransitionBuilder(_transitions));
    }

    public string MachineId   { get; }
    public string Domain      { get; }
    public string DisplayName { get; }
    public TState Current { get { lock (_gate) return _current; } }
    public object CurrentState => Current;
    public IReadOnlyDictionary<(TState From, TTrigger Trigger), TState> Transitions => _transitions;

    public event EventHandler<MachineStateChangedArgs>? Changed;

    protected virtual bool Guard(TTrigger trigger, TState from, TState to) => true;
    protected virtual void OnExit(TState state) { }
    protected virtual void OnEnter(TState state, TTrigger via) { }
    protected virtual void OnRejected(TTrigger trigger, TState current) { }

    public bool Fire(TTrigger trigger)
    {
        TState oldState, newState;
        lock (_gate)
        {
            oldState = _current;
            if (!_transitions.TryGetValue((oldState, trigger), out newState))
            {
                OnRejected(trigger, oldState);
                return false;
            }
            // A failing guard returns false without calling OnRejected, and the state stays
            // unchanged.
            if (!Guard(trigger, oldState, newState)) return false;
            OnExit(oldState);
            _current = newState;
            OnEnter(newState, trigger);
        }
        // Raised outside the lock, so handlers do not hold _gate; the states are passed boxed as
        // object and the trigger as its enum name.
        Changed?.Invoke(this, new MachineStateChangedArgs(MachineId, Domain, oldState, newState, trigger.ToString()));
        return true;
    }

    /// <summary>
    /// Sets the state without consulting transitions, running hooks or raising Changed.
    /// </summary>
    public void SyncState(TState state) { lock (_gate) _current = state; }

    private sealed class TransitionBuilder : ITransitionBuilder<TState, TTrigger>
    {
        private readonly Dictionary<(TState From, TTrigger Trigger), TState> _transitions;
        public TransitionBuilder(Dictionary<(TState From, TTrigger Trigger), TState> transitions) => _transitions = transitions;
        public ITransitionBuilder<TState, TTrigger> Allow(TState from, TTrigger trigger, TState to)
        {
            _transitions[(from, trigger)] = to;
            return this;
        }
    }
}
