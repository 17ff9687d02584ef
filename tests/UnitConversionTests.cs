/*
 * These tests check UnitConversionRegistry, which converts pressure, temperature and length
 * through a base unit for each kind: Pa, Celsius and mm. Unit names are trimmed and matched
 * without regard to case, then normalized to a canonical name with a display label. A unit the
 * registry does not know is read as the base unit, so 5 bar gives 5 Pa and 7 cm gives 7 mm.
 * InferKind names the kind of a known unit and returns null otherwise.
 */
using BRAVANIA.Plugin.SDK.Units;
using Xunit;
using Kind = BRAVANIA.Plugin.SDK.Units.PhysicalQuantityKind;

namespace BRAVANIA.Equipment.Tests;

public sealed class UnitConversionTests
{
    [Theory]
    [InlineData(1, "Torr", "Pa", 133.322368)]
    [InlineData(1, "kpa", "mTorr", 7500.616851)]
    [InlineData(5, "bar", "Pa", 5)]
    public void Pressure_converts_through_pascal_and_unknown_units_read_as_pascal(double value, string from, string to, double expected)
    {
        // The comparison is rounded to 4 decimal places.
        Assert.Equal(expected, UnitConversionRegistry.ConvertPressure(value, from, to), 4);
    }

    [Fact]
    public void Temperature_and_length_convert_and_unknown_units_read_as_the_base_unit()
    {
        Assert.Equal(212, UnitConversionRegistry.ConvertTemperature(100, "Celsius", "°F"), 9);
        Assert.Equal(0, UnitConversionRegistry.ConvertTemperature(32, "f", "℃"), 9);
        // 50.8 mm / 25.4 gives 2 in, with the upper-case unit still recognised.
        Assert.Equal(2, UnitConversionRegistry.ConvertLength(50.8, "mm", "IN"), 9);
        Assert.Equal(7, UnitConversionRegistry.ConvertLength(7, "cm", "mm"), 9);
    }

    [Theory]
    [InlineData(" mtorr ", Kind.Pressure, "mTorr", "mTorr")]
    [InlineData("", Kind.Pressure, "Pa", "Pa")]
    [InlineData("Fahrenheit", Kind.Temperature, "Fahrenheit", "°F")]
    [InlineData("K", Kind.Temperature, "Celsius", "℃")]
    [InlineData("in", Kind.Length, "inch", "in")]
    [InlineData(null, Kind.Length, "mm", "mm")]
    public void Units_normalize_and_get_display_labels(string? unit, Kind kind, string normalized, string label)
    {
        Assert.Equal(normalized, UnitConversionRegistry.Normalize(unit!, kind));
        Assert.Equal(label, UnitConversionRegistry.GetDisplayLabel(normalized, kind));
    }

    [Theory]
    [InlineData("TORR", Kind.Pressure)]
    [InlineData("°C", Kind.Temperature)]
    [InlineData(" millimeter ", Kind.Length)]
    [InlineData("bar", null)]
    [InlineData(" ", null)]
    public void The_kind_is_inferred_from_known_units(string unit, Kind? kind)
    {
        Assert.Equal(kind, UnitConversionRegistry.InferKind(unit));
        // IsKnownUnit must agree with InferKind; it is only called when a kind was inferred.
        Assert.Equal(kind is not null, kind is { } known && UnitConversionRegistry.IsKnownUnit(unit, known));
    }
}
