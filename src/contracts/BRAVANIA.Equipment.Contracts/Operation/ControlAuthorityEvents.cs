/*
 * Publishes control-authority changes as an event that wraps an immutable snapshot of the mode,
 * optional owner, reason and update time.
 */
using System;
using BRAVANIA.Core.Events;

namespace BRAVANIA.Equipment.Operation;

public sealed class ControlAuthorityChangedEvent(CtrlAuthoritySnapshot snapshot) : BRAVANIAEventBase
{
    public CtrlAuthoritySnapshot Snapshot { get; } = snapshot;
}

public sealed record CtrlAuthoritySnapshot(
    ControlMode Mode,
    string? Owner = null,
    string? Reason = null,
    DateTimeOffset? UpdatedAt = null)
{
    /// <summary>
    /// One shared instance in Local mode, with no owner, reason or time.
    /// </summary>
    public static CtrlAuthoritySnapshot Local { get; } = new(ControlMode.Local);
}
