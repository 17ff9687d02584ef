namespace BRAVANIA.Plugin.SDK.Robot;

/// <summary>
/// Built through Ok or Fail. Ok leaves ErrorMessage and Stop null.
/// </summary>
public sealed class RobotOperationResult
{
    public bool Success { get; init; }
    public string? ErrorMessage { get; init; }
    public object? Output { get; init; }
    public RobotStopResult? Stop { get; init; }

    public static RobotOperationResult Ok(object? output = null) => new()
    {
        Success = true,
        Output  = output,
    };

    /// <summary>
    /// If stop is omitted, Stop stays null, so callers must null-check it before reading Confirmed.
    /// </summary>
    public static RobotOperationResult Fail(string errorMessage, RobotStopResult? stop = null) => new()
    {
        Success = false,
        ErrorMessage = errorMessage,
        Stop = stop,
    };
}

/// <summary>
/// Terminal result of an attempt to stop robot motion. Confirmed means the
/// controller accepted the commanded velocity zero and is no longer reporting
/// motion; Provisional means that safe state could not yet be established.
/// </summary>
public sealed record RobotStopResult(bool Confirmed, string? Failure);

/// <summary>Cancellation type carrying the coordinated stop outcome.</summary>
public sealed class RobotMotionCanceledException(
    string message,
    RobotStopResult stop,
    Exception? inner,
    CancellationToken ct) : OperationCanceledException(message, inner, ct)
{
    /// <summary>The outcome of the coordinated zero-velocity attempt.</summary>
    public RobotStopResult Stop { get; } = stop;
}
