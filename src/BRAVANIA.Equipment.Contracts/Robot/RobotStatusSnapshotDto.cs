/*
 * Holds the settings for reaching a robot and a point-in-time view of its state, with a ready-made
 * snapshot for when no robot is connected.
 */
namespace BRAVANIA.Plugin.SDK.Robot;

public sealed class RobotConnectionProfile
{
    /// <summary>
    /// By default the profile targets the loopback host in Webots mode, with a virtual brand and
    /// model.
    /// </summary>
    public string Host { get; init; } = "127.0.0.1";
    public int Port { get; init; } = 15070;
    public string RobotName { get; init; } = "R1";
    public RobotExecutionMode Mode { get; init; } = RobotExecutionMode.Webots;
    public string Brand { get; init; } = "Virtual";
    public string Model { get; init; } = "Webots6Axis";
}

public sealed record RobotStatusSnapshot(
    bool IsConnected,
    bool IsBusy,
    bool HasAlarm,
    string? AlarmMessage,
    bool IsEmergencyStopped,
    bool GripperClosed,
    string? CurrentPoint,
    IReadOnlyList<double> JointsDeg)
{
    /// <summary>
    /// This single shared instance has every flag false, no alarm or point, and an empty joint list
    /// rather than null.
    /// </summary>
    public static RobotStatusSnapshot Disconnected { get; } = new(
        IsConnected: false,
        IsBusy: false,
        HasAlarm: false,
        AlarmMessage: null,
        IsEmergencyStopped: false,
        GripperClosed: false,
        CurrentPoint: null,
        JointsDeg: Array.Empty<double>());
}
