/*
 * Converts pressure, temperature and length values between unit labels. Each label is first
 * normalized to a canonical name, then the value goes into a pivot unit (Pa, Celsius or mm) and
 * back out. Normalization is lenient: null, blank or unrecognized labels become the pivot unit, so
 * a conversion with a bad label returns the value unchanged instead of failing. IsKnownUnit and
 * InferKind are a separate path that checks trimmed labels against case-insensitive sets; some
 * labels there, such as "℃" or "millimeter", reach their canonical name only through the fallback.
 * Apart from the constant tables, no state is kept.
 */
using System;
using System.Collections.Generic;

namespace BRAVANIA.Plugin.SDK.Units;

/// <summary>
/// 设备压力/测量参数常用单位换算（压力 / 温度 / 长度），供 UI 与 Recipe 统一换算。
/// </summary>
public static class UnitConversionRegistry
{
    /// <summary>
    /// The mTorr branches reuse this constant divided by 1000, so 1 mTorr is 0.133322368 Pa.
    /// </summary>
    private const double TorrToPa = 133.322368;          // 1 Torr ≈ 133.322368 Pa
    private const double InchToMm = 25.4;               // 1 inch = 25.4 mm

    /// <summary>
    /// 将厂商单位字符串归一化为本库内部使用的规范写法。
    /// 无法识别时回落到该物理量的缺省单位（Pa / Celsius / mm）；未知物理量返回空字符串。
    /// </summary>
    public static string Normalize(string unit, PhysicalQuantityKind kind) => kind switch
    {
        PhysicalQuantityKind.Pressure => NormalizePressureUnit(unit),
        PhysicalQuantityKind.Temperature => NormalizeTemperatureUnit(unit),
        PhysicalQuantityKind.Length => NormalizeLengthUnit(unit),
        _ => string.Empty,
    };

    /// <summary>是否为指定物理量下已知的单位标签。</summary>
    public static bool IsKnownUnit(string unit, PhysicalQuantityKind kind)
    {
        // Null, empty and whitespace-only labels count as unknown here, while Normalize maps the
        // same input to the default unit.
        if (string.IsNullOrWhiteSpace(unit))
        {
            return false;
        }

        // The label is trimmed before the lookup, and the sets ignore case, so " KPA " counts as
        // known; any other kind gives false.
        return kind switch
        {
            PhysicalQuantityKind.Pressure => PressureUnits.Contains(unit.Trim()),
            PhysicalQuantityKind.Temperature => TemperatureUnits.Contains(unit.Trim()),
            PhysicalQuantityKind.Length => LengthUnits.Contains(unit.Trim()),
            _ => false,
        };
    }

    /// <summary>按物理量类型推断（用于日志或诊断）；未知则返回 <c>null</c>。</summary>
    public static PhysicalQuantityKind? InferKind(string unit)
    {
        // Pressure is tried first, then temperature, then length. The shown sets share no label,
        // so at most one test can match.
        if (IsKnownUnit(unit, PhysicalQuantityKind.Pressure))
        {
            return PhysicalQuantityKind.Pressure;
        }

        if (IsKnownUnit(unit, PhysicalQuantityKind.Temperature))
        {
            return PhysicalQuantityKind.Temperature;
        }

        if (IsKnownUnit(unit, PhysicalQuantityKind.Length))
        {
            return PhysicalQuantityKind.Length;
        }

        // Reached for blank labels and for labels in no set, e.g. "bar".
        return null;
    }

    /// <summary>
    /// 压力：fromUnit -> toUnit 一个数值。两端均以 Pa 为枢纽换算（先转入 Pa，再转出）。
    /// </summary>
    public static double ConvertPressure(double value, string fromUnit, string toUnit)
    {
        string from = NormalizePressureUnit(fromUnit);
        string to = NormalizePressureUnit(toUnit);
        // 1 Torr to "kPa" gives 133.322368 Pa, then 0.133322368 kPa.
        return FromPascal(ToPascal(value, from), to);
    }

    /// <summary>温度：规范字符串与 <c>"Celsius"</c>、<c>"Fahrenheit"</c> 等；归一化后换算。</summary>
    public static double ConvertTemperature(double value, string fromUnit, string toUnit)
    {
        string from = NormalizeTemperatureUnit(fromUnit);
        string to = NormalizeTemperatureUnit(toUnit);
        // 212 from "F" gives (212 − 32) × 5 / 9 = 100 Celsius.
        return FromCelsius(ToCelsius(value, from), to);
    }

    /// <summary>长度：<c>"mm"</c>、<c>"inch"</c>；归一化后换算。</summary>
    public static double ConvertLength(double value, string fromUnit, string toUnit)
    {
        string from = NormalizeLengthUnit(fromUnit);
        string to = NormalizeLengthUnit(toUnit);
        // 2 from "in" gives 2 × 25.4 = 50.8 mm.
        return FromMillimeter(ToMillimeter(value, from), to);
    }

    /// <summary>UI 显示用简短标签（规范英文+符号）。</summary>
    public static string GetDisplayLabel(string normalizedUnit, PhysicalQuantityKind kind)
    {
        // The switches are case-sensitive, so the caller must pass a normalized name. A raw "kpa"
        // displays as "Pa", and any temperature other than exact "Fahrenheit" displays as ℃.
        return kind switch
        {
            PhysicalQuantityKind.Pressure => normalizedUnit switch
            {
                "kPa" => "kPa",
                "Torr" => "Torr",
                "mTorr" => "mTorr",
                _ => "Pa",
            },
            PhysicalQuantityKind.Temperature => normalizedUnit == "Fahrenheit" ? "°F" : "℃",
            PhysicalQuantityKind.Length => normalizedUnit == "inch" ? "in" : "mm",
            _ => normalizedUnit,
        };
    }

    // -------------------------------------------------------------------------
    // 归一化
    // -------------------------------------------------------------------------

    private static string NormalizePressureUnit(string unit)
    {
        // A null label becomes empty, so the null-conditional access avoids an exception and the
        // label ends up as "Pa".
        string u = unit?.Trim() ?? string.Empty;
        // Only these two casings match here; other casings such as "PA" reach the final fallback,
        // which also returns "Pa".
        if (u is "" or "Pa" or "pa")
        {
            return "Pa";
        }

        if (string.Equals(u, "kPa", StringComparison.OrdinalIgnoreCase))
        {
            return "kPa";
        }

        if (string.Equals(u, "Torr", StringComparison.OrdinalIgnoreCase))
        {
            return "Torr";
        }

        if (string.Equals(u, "mTorr", StringComparison.OrdinalIgnoreCase))
        {
            return "mTorr";
        }

        // Every unrecognized label lands here, so ToPascal and FromPascal leave the value
        // unchanged.
        return "Pa";
    }

    /// <summary>
    /// Only Fahrenheit spellings are matched; "°C", "℃", "C" and blank all fall through to Celsius.
    /// </summary>
    private static string NormalizeTemperatureUnit(string unit)
    {
        string u = unit?.Trim() ?? string.Empty;
        if (u is "" or "Celsius" or "celsius")
        {
            return "Celsius";
        }

        if (string.Equals(u, "Fahrenheit", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(u, "°F", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(u, "F", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(u, "fahrenheit", StringComparison.OrdinalIgnoreCase))
        {
            return "Fahrenheit";
        }

        return "Celsius";
    }

    private static string NormalizeLengthUnit(string unit)
    {
        string u = unit?.Trim() ?? string.Empty;
        // "MM" or "millimeter" miss this exact-case test but still end at the "mm" fallback.
        if (u is "" or "mm")
        {
            return "mm";
        }

        // "in" and "inch" match in any casing and any other label stays millimetres.
        if (string.Equals(u, "inch", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(u, "in", StringComparison.OrdinalIgnoreCase))
        {
            return "inch";
        }

        return "mm";
    }

    // -------------------------------------------------------------------------
    // 压力（枢纽：Pa）
    // -------------------------------------------------------------------------

    private static double ToPascal(double value, string unit) => unit switch
    {
        "kPa" => value * 1000.0,
        "Torr" => value * TorrToPa,
        "mTorr" => value * (TorrToPa / 1000.0),
        _ => value,
    };

    /// <summary>
    /// This is the inverse of ToPascal, with the same unit names, and an unmatched target leaves
    /// the value in Pa.
    /// </summary>
    private static double FromPascal(double valuePa, string unit) => unit switch
    {
        "kPa" => valuePa / 1000.0,
        "Torr" => valuePa / TorrToPa,
        "mTorr" => valuePa / (TorrToPa / 1000.0),
        _ => valuePa,
    };

    // -------------------------------------------------------------------------
    // 温度（内部按摄氏度）
    // -------------------------------------------------------------------------

    private static double ToCelsius(double value, string unit) => unit switch
    {
        "Fahrenheit" => (value - 32.0) * 5.0 / 9.0,
        _ => value,
    };

    /// <summary>
    /// 100 Celsius gives 100 × 9 / 5 + 32 = 212 Fahrenheit.
    /// </summary>
    private static double FromCelsius(double valueCelsius, string unit) => unit switch
    {
        "Fahrenheit" => valueCelsius * 9.0 / 5.0 + 32.0,
        _ => valueCelsius,
    };

    // -------------------------------------------------------------------------
    // 长度（内部按毫米）
    // -------------------------------------------------------------------------

    private static double ToMillimeter(double value, string unit) => unit switch
    {
        "inch" => value * InchToMm,
        _ => value,
    };

    /// <summary>
    /// 50.8 mm gives 50.8 / 25.4 = 2 inch.
    /// </summary>
    private static double FromMillimeter(double valueMm, string unit) => unit switch
    {
        "inch" => valueMm / InchToMm,
        _ => valueMm,
    };

    // -------------------------------------------------------------------------
    // 已知单位集合（大小写不敏感匹配）
    // -------------------------------------------------------------------------

    private static readonly HashSet<string> PressureUnits = new(StringComparer.OrdinalIgnoreCase)
    {
        "Pa", "kPa", "Torr", "mTorr",
        "pa", "kpa", "torr", "mtorr",
    };

    /// <summary>
    /// Because the comparer ignores case, lowercase "c" and "f" are known temperature labels too.
    /// </summary>
    private static readonly HashSet<string> TemperatureUnits = new(StringComparer.OrdinalIgnoreCase)
    {
        "Celsius", "Fahrenheit", "℃", "°C", "°F", "C", "F", "celsius", "fahrenheit",
    };

    /// <summary>
    /// "millimeter" is known here although normalization reaches "mm" for it only through the
    /// fallback.
    /// </summary>
    private static readonly HashSet<string> LengthUnits = new(StringComparer.OrdinalIgnoreCase)
    {
        "mm", "inch", "in", "millimeter",
    };
}
