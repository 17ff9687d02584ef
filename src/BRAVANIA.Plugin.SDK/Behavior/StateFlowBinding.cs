/*
 * Records for state-bound flows: a validation result that is valid exactly when Errors is empty,
 * and a run record that ties an activation, a flow run and a binding snapshot to an equipment
 * state, status and start and end times.
 */
namespace BRAVANIA.Plugin.SDK.Behavior;

public sealed record StateFlowBindingValidationResult
{
    /// <summary>
    /// Warnings never affect validity.
    /// </summary>
    public bool IsValid => Errors.Count == 0;
    public IReadOnlyList<string> Errors { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> Warnings { get; init; } = Array.Empty<string>();
}

public sealed record StateFlowRunRecord
{
    public required Guid ActivationId { get; init; }
    public required Guid StateFlowRunId { get; init; }
    public required Guid FlowRunId { get; init; }
    public required string BindingSnapshotId { get; init; }
    public required BRAVANIA.Equipment.States.EquipmentState State { get; init; }
    public required StateFlowBindingDef Binding { get; init; }
    public required StateFlowRunStatus Status { get; init; }
    public required DateTime StartedAtUtc { get; init; }
    public DateTime? EndedAtUtc { get; init; }
    public string Reason { get; init; } = string.Empty;
}
