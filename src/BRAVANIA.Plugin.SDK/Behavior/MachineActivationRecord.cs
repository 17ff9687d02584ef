/*
 * Records one activation: its ID, per-domain snapshot references and UTC activation time.
 */
namespace BRAVANIA.Plugin.SDK.Behavior;


public sealed record MachineActivationRecord(
    Guid ActivationId,
    IReadOnlyDictionary<ConfigurationSnapshotDomain, ConfigurationSnapshotRef> Snapshots,
    DateTime ActivatedAtUtc
);
