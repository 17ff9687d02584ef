using BRAVANIA.Plugin.SDK;

namespace BRAVANIA.Plugin.SDK.Robot;

/// <summary>
/// 机器人模型元数据。
/// </summary>
public sealed class RobotModelInfo
{
    /// <summary>
    /// 品牌标识（如 <c>dobot</c>、<c>yaskawa</c>）。
    /// </summary>
    public string Brand { get; init; } = string.Empty;

    /// <summary>
    /// 型号标识（如 <c>m1pro</c>）。
    /// </summary>
    public string Model { get; init; } = string.Empty;

    /// <summary>
    /// UI 展示名（如 "Dobot M1 Pro"）。
    /// </summary>
    public string DisplayName { get; init; } = string.Empty;

    /// <summary>
    /// 该模型的默认执行模式；缺省为 <see cref="RobotExecutionMode.Webots"/>。
    /// </summary>
    public RobotExecutionMode DefaultMode { get; init; } = RobotExecutionMode.Webots;

    /// <summary>
    /// 驱动是否已就绪可用；缺省为 <c>false</c>。
    /// </summary>
    public bool IsAvailable { get; init; }

    /// <summary>
    /// 不可用时的人类可读原因；可为 <c>null</c>。
    /// </summary>
    public string? UnavailableReason { get; init; }
}
