/*
 * Value types that check a power-supply role key and physical quantities (power, pressure, flow)
 * in their constructors, plus records describing a plasma supply role's static capabilities and a
 * power target for one role. Invalid input throws at construction, so any instance built through
 * these constructors holds a checked value. The capability and target records reuse these types
 * and so inherit their checks.
 */
namespace BRAVANIA.Equipment.Capabilities;

/// <summary>工艺电源角色的强类型键（例如 UpperElectrodeRF）。</summary>
public readonly record struct PowerSupplyKey
{
    public PowerSupplyKey(string value)
    {
        // Null, empty and whitespace-only values are all rejected.
        if (string.IsNullOrWhiteSpace(value))
        {
            throw new ArgumentException("电源工艺角色不能为空", nameof(value));
        }

        // Trimming makes " UpperElectrodeRF " and "UpperElectrodeRF" equal keys, because record
        // struct equality compares Value.
        Value = value.Trim();
    }

    /// <summary>
    /// default(PowerSupplyKey) skips the constructor, so Value is null in that case.
    /// </summary>
    public string Value { get; }

    public override string ToString() => Value;
}

/// <summary>功率单位包装，统一以瓦（Watt）为单位。</summary>
public readonly record struct Power
{
    public Power(double watts)
    {
        // NaN and both infinities fail IsFinite; zero is allowed, negatives are not.
        if (!double.IsFinite(watts) || watts < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(watts), watts, "功率必须是有限的非负数");
        }

        Watts = watts;
    }

    public double Watts { get; }

    public static Power Zero => new(0);
}

/// <summary>压力强类型包装，统一以帕斯卡（Pascal）为单位。</summary>
public readonly record struct Pressure
{
    public Pressure(double pascal)
    {
        // Only finiteness is checked, so negative pressures are accepted.
        if (!double.IsFinite(pascal))
        {
            throw new ArgumentOutOfRangeException(nameof(pascal), pascal, "压力必须是有限数");
        }

        Pascal = pascal;
    }

    public double Pascal { get; }

    public static Pressure Zero => new(0);

    /// <summary>
    /// One standard atmosphere, 101325 Pa.
    /// </summary>
    public static Pressure Atmosphere => new(101_325);
}

/// <summary>流量强类型包装，统一以 sccm（标准状态毫升/分钟）为单位。</summary>
public readonly record struct FlowRate
{
    public FlowRate(double sccm)
    {
        // Same rule as Power: finite and non-negative, with zero allowed.
        if (!double.IsFinite(sccm) || sccm < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(sccm), sccm, "流量必须是有限的非负数");
        }

        Sccm = sccm;
    }

    public double Sccm { get; }

    public static FlowRate Zero => new(0);
}

/// <summary>等离子电源角色的静态能力描述（角色键、类型、最大功率、特性）。</summary>
public sealed record PlasmaPowerSupplyCapability(
    PowerSupplyKey Key,
    PlasmaPowerSupplyKind Kind,
    string DisplayName,
    Power MaximumPower,
    bool SupportsRamp,
    bool HasForwardPowerFeedback,
    bool HasReflectedPowerFeedback);

/// <summary>对单个电源角色的目标功率（TargetPower）下发描述。</summary>
public sealed record PlasmaPowerTarget(PowerSupplyKey Key, Power Power);
