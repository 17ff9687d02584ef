/*
 * Power, FlowRate and Pressure check their value in the constructor and throw
 * ArgumentOutOfRangeException when it is out of range. Power and FlowRate refuse negative or
 * non-finite values, while Pressure takes any finite value. PowerSupplyKey trims its text,
 * compares equal on the trimmed text and rejects blank or null input.
 */
using BRAVANIA.Equipment.Capabilities;
using Xunit;

namespace BRAVANIA.Equipment.Tests;

public sealed class ValueTypeTests
{
    [Theory]
    [InlineData(-0.1)]
    [InlineData(double.NaN)]
    [InlineData(double.PositiveInfinity)]
    public void Power_and_flow_refuse_negative_and_non_finite_values(double value)
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => new Power(value));
        Assert.Throws<ArgumentOutOfRangeException>(() => new FlowRate(value));
    }

    [Fact]
    public void Pressure_accepts_any_finite_value_and_refuses_others()
    {
        Assert.Equal(-5, new Pressure(-5).Pascal);
        // Atmosphere is 101325 Pa.
        Assert.Equal(101_325, Pressure.Atmosphere.Pascal);
        Assert.Throws<ArgumentOutOfRangeException>(() => new Pressure(double.NaN));
        Assert.Throws<ArgumentOutOfRangeException>(() => new Pressure(double.NegativeInfinity));
        Assert.Equal((0d, 0d), (Power.Zero.Watts, FlowRate.Zero.Sccm));
    }

    [Fact]
    public void Power_supply_keys_are_trimmed_and_refuse_blanks()
    {
        Assert.Equal(new PowerSupplyKey("RF1"), new PowerSupplyKey(" RF1 "));
        Assert.Equal("RF1", new PowerSupplyKey("RF1 ").ToString());
        Assert.Throws<ArgumentException>(() => new PowerSupplyKey(" "));
        Assert.Throws<ArgumentException>(() => new PowerSupplyKey(null!));
    }
}
