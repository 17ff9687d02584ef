namespace BRAVANIA.Plugin.SDK.Behavior;


/// <summary>
/// A representation of a StateFlow Flow used for node execution.
/// </summary>
public sealed record StateFlowBindingDef
{
    /// <summary>
    /// Identifier of the StateFlow project.
    /// </summary>
    public required Guid ProjectId { get; init; }

    /// <summary>
    /// Version string declared by the StateFlow project.
    /// </summary>
    public required string ProjectVersion { get; init; }

    /// <summary>
    /// Identifier of the flow in the StateFlow project.
    /// </summary>
    public required Guid FlowId { get; init; }

    /// <summary>
    /// Indicates the channel on which the flow is to be executed.
    /// </summary>
    public StateFlowChannel Channel { get; init; }

    /// <summary>
    /// The factory key corresponding to the ICommandHandler implementation.
    /// </summary>
    public string? CodeHandlerKey { get; init; }

    /// <summary>
    /// Defines whether the flow binding is required for the StateFlow project or is an extra flow.
    /// </summary>
    public bool Required { get; init; } = true;

    /// <summary>
    /// Indicates the source from which the flow binding has been created.
    /// </summary>
    public StateFlowBindingSource Source { get; init; }
}
