namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>
/// 单个命名 P 点 (Point-to-Point) 定义；可同时作为"绑定清单项"和"厂家默认值"。
/// </summary>
/// <remarks>
/// 带轴号 (<see cref="AxisNo"/> &gt;= 0) 且 <see cref="DefaultTarget"/> 非空的项视为带有厂家默认值,
/// 见 <see cref="HasVendorDefault"/>。
/// </remarks>
public sealed record PtDef(string Key, string Name)
{
    public string ModuleName { get; init; } = string.Empty;

    public int CardId { get; init; }

    /// <summary>
    /// -1 means no axis; such an entry never has a vendor default, even when DefaultTarget is set.
    /// </summary>
    public int AxisNo { get; init; } = -1;

    /// <summary>
    /// Null means no vendor target position.
    /// </summary>
    public double? DefaultTarget { get; init; }

    public double DefaultSpeed { get; init; } = 100d;

    public double DefaultAcceleration { get; init; } = 20d;

    public double DefaultDeceleration { get; init; } = 20d;

    public bool DefaultEnabled { get; init; } = true;

    public int Order { get; init; }

    public string Description { get; init; } = string.Empty;

    public bool HasVendorDefault => AxisNo >= 0 && DefaultTarget is not null;
}
