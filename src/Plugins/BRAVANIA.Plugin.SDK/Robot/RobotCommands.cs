namespace BRAVANIA.Plugin.SDK.Robot;

/// <summary>
/// 机器人实例网络端点（IP 与端口）。
/// </summary>
public sealed record RobotEndpoint(string RobotName, string IpAddress, int Port);

/// <summary>
/// 机器人移动命令，用于到已知点位的运动请求。
/// </summary>
public sealed record RobotMoveCommand(string RobotName, string PointName, int ToolNumber, int WorkpieceNumber, int SpeedPercent, string MotionType);

/// <summary>
/// 机器人从取件点拾取材料盒的命令。
/// </summary>
public sealed record RobotPickCommand(string RobotName, string PickPoint, double LiftHeight);

/// <summary>
/// 机器人在放置点放下材料盒的命令。
/// </summary>
public sealed record RobotPlaceCommand(string RobotName, string PlacePoint, double DropHeight);

/// <summary>
/// 机器人教导/精细点位命令，用于设置命名运动点位。
/// </summary>
public sealed record RobotPointCommand(string RobotName, int PointIndex, double X, double Y, double Angle);
