namespace BRAVANIA.Motion.Models;

/// <summary>
/// 已发布的点位定义。
/// </summary>
/// <param name="PointId">点位稳定标识。</param>
/// <param name="Key">点位键。</param>
/// <param name="DisplayName">展示名。</param>
public sealed record PointDef(Guid PointId, string Key, string DisplayName);
