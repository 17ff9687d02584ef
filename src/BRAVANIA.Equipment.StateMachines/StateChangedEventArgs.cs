/*
 * Typed payload for StateMachine.StateChanged, carrying the old and new states, trigger text and
 * timestamp.
 */
using System;

namespace BRAVANIA.Equipment.StateMachines;

public sealed class StateChangedEventArgs<TState> : EventArgs where TState : struct, Enum
{
    public TState OldState { get; }

    public TState NewState { get; }

    public string Trigger { get; }

    public DateTimeOffset TimestampUtc { get; }

    public StateChangedEventArgs(TState oldState, TState newState, string trigger, DateTimeOffset? timestampUtc = null)
    {
        OldState = oldState;
        NewState = newState;
        // A null trigger is stored as an empty string.
        Trigger = trigger ?? string.Empty;
        // With no timestamp passed, the UTC time at construction is used.
        TimestampUtc = timestampUtc ?? DateTimeOffset.UtcNow;
    }
}
