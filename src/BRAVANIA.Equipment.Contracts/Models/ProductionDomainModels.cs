/*
 * Immutable positional record holding a production job's identifiers, job and material status,
 * reason and last update time.
 */
namespace BRAVANIA.Plugin.SDK;

public sealed record ProductionRunProjection(
    string Industry,
    string JobId,
    string CorrelationId,
    Guid ActivationId,
    string FlowBindingSnapshotId,
    Guid? FlowRunId,
    Guid? ProcessRunId,
    string JobStatus,
    string MaterialStatus,
    string ReasonCode,
    string Reason,
    DateTimeOffset UpdatedAt);
