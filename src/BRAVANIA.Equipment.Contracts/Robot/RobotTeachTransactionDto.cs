namespace BRAVANIA.Plugin.SDK.Robot;

/// <summary>
/// Correlates a teach value with the starting state of one transaction. It is
/// used to reject stale readbacks and to recover orphaned flags after timeout.
/// </summary>
public sealed record RobotPendingTeach(
    Guid OperationId,
    string PointName,
    double[] AxisValues,
    DateTimeOffset StartedAt);

/// <summary>
/// Plugin-neutral result of a teach request supplied by a stage or flow node.
/// </summary>
public sealed record RobotTeachResult(RobotTeachState State, string Message)
{
    /// <summary>True only for a fully confirmed and persisted teach update.</summary>
    public bool Success => State == RobotTeachState.Succeeded;
}

/// <summary>
/// Cancellation type whose payload remains machine-readable after being carried
/// by ordinary CancellationToken chains and JobQueue terminal results.
/// </summary>
public sealed class RobotTeachCanceledException(
    RobotTeachResult result,
    Exception? inner,
    CancellationToken token) : OperationCanceledException(result.Message, inner, token)
{
    /// <summary>The normalized terminal teach result.</summary>
    public RobotTeachResult Result { get; } = result;
}
