namespace BRAVANIA.Core.Models;

/// <summary>
/// 安全违规（硬阻止）：部件命令记为 Rejected（DeniedBySafetyViolation），不记为故障。
/// </summary>
public class SafetyViolationException(string message) : Exception(message);

/// <summary>
/// 安全检查结果。
/// </summary>
public sealed class SafetyCheckResult;

/// <summary>
/// 点位类别。
/// </summary>
public enum PointCategory
{
}

/// <summary>
/// 点位数据：类别、说明与运动参数。
/// </summary>
public sealed class PointItem
{
    public PointCategory Category { get; set; }
    public string Description { get; set; } = string.Empty;
    public double Speed { get; set; }
    public double Acceleration { get; set; }
    public double Deceleration { get; set; }
}
