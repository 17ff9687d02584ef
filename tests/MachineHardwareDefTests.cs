/*
 * Checks how MachineHardwareDef turns a machine's declared axes, IO channels and TCP endpoints
 * into a one-card motion configuration and a flat default config. Also checks how
 * HardwareResourceKeys parses the resulting keys. SmallMachine declares one channel of each kind
 * at a chosen index, so gap filling becomes visible.
 */
using BRAVANIA.Core.Enums;
using BRAVANIA.Core.Hardware;
using BRAVANIA.Plugin.SDK.Hardware;
using Xunit;

namespace BRAVANIA.Equipment.Tests;

public sealed class MachineHardwareDefTests
{
    /// <summary>
    /// Card 2 with axis 1, DI 2, DO 0, AI 1 and no AO; these indices leave gaps below each declared
    /// channel.
    /// </summary>
    private sealed class SmallMachine : MachineHardwareDef
    {
        public override string MachineId => "Coater";
        public override int CardId => 2;
        public override IReadOnlyList<AxisDef> Axes => [new(1, "lift", "Lift", 800, LeadMm: 5, HomeMode: 3)];
        public override IReadOnlyList<DiDef> Di => [new(2, "doorClosed", "Door closed", SignalPolarity.DEFAULT)];
        public override IReadOnlyList<DoDef> Do => [new(0, "valve", "Valve")];
        public override IReadOnlyList<AiDef> Ai => [new(1, "pressure", "Pressure")];
        public override IReadOnlyList<TcpDef> Tcps => [new("rf", "127.0.0.1:5020", "RF generator")];
    }

    [Fact]
    public void BuildMotionConfig_fills_one_card_with_declared_and_placeholder_channels()
    {
        var card = Assert.Single(new SmallMachine().BuildMotionConfig().Cards);

        Assert.Equal(("Hardware:2", "TcpSimulate", "Coater Card 2", 2), (card.Key, card.CardType, card.Name, card.CardId));
        // Each count is the highest declared index plus one: axis 1 gives 2, DI 2 gives 3, DO 0
        // gives 1, AI 1 gives 2, and no AO gives 0.
        Assert.Equal((2, 3, 1, 2, 0), (card.AxisCount, card.DiCount, card.DoCount, card.AdCount, card.DaCount));
        // Undeclared lower indices become enabled placeholders named from kind and index, such as
        // Axis0, or DI0 with an empty description.
        Assert.Equal(["Axis0", "Lift"], card.Axis.Select(a => a.Name));
        // The declared axis keeps its pulse count of 800 and HomeMode 3, while HomeDirection stays
        // 0.
        Assert.Equal((800d, 3, 0), (card.Axis[1].PulsePerMm, card.Axis[1].HomeMode, card.Axis[1].HomeDirection));
        Assert.All(card.Axis, axis => Assert.True(axis.IsEnabled));
        Assert.Equal(["Hardware:2.DI0", "Hardware:2.DI1", "Hardware:2.DI2"], card.Di.Select(d => d.Key));
        Assert.Equal(("Door closed", "Hardware:2.DI2 (DI2)", SignalPolarity.DEFAULT), (card.Di[2].Name, card.Di[2].Description, card.Di[2].Polarity));
        Assert.Equal(("DI0", string.Empty), (card.Di[0].Name, card.Di[0].Description));
        // A DO declared without a polarity comes out ActiveHigh.
        Assert.Equal(SignalPolarity.ActiveHigh, card.Do[0].Polarity);
        Assert.Equal(["AI0", "Pressure"], card.Ai.Select(a => a.Name));
        Assert.Empty(card.Ao);
    }

    [Fact]
    public void Every_key_of_the_built_config_parses_back_to_its_kind()
    {
        var card = new SmallMachine().BuildMotionConfig().Cards[0];
        // The card has no AO channel, so an AO key from HardwareResourceKeys.Io is appended to
        // cover that kind too.
        var expected = card.Axis.Select(a => (a.Key, HardwareResourceKeyKind.Motion))
            .Concat(card.Di.Select(d => (d.Key, HardwareResourceKeyKind.DigitalInput)))
            .Concat(card.Do.Select(d => (d.Key, HardwareResourceKeyKind.DigitalOutput)))
            .Concat(card.Ai.Select(a => (a.Key, HardwareResourceKeyKind.AnalogInput)))
            .Append((HardwareResourceKeys.Io("AO", 2, 7), HardwareResourceKeyKind.AnalogOutput));

        Assert.All(expected, pair =>
        {
            // The key is passed as the failure message, so a failing row names itself.
            Assert.True(HardwareResourceKeys.TryParse(pair.Item1, out var info), pair.Item1);
            Assert.Equal(pair.Item2, info.Kind);
        });
    }

    [Theory]
    [InlineData("Pad1.do4", HardwareResourceKeyKind.DigitalOutput)]
    [InlineData(" Hardware:0:Axis12 ", HardwareResourceKeyKind.Motion)]
    public void Legacy_pad_keys_parse_by_their_logical_part(string key, HardwareResourceKeyKind kind)
    {
        // Legacy pad keys, lowercase kinds, colon separators and surrounding spaces are all
        // accepted.
        Assert.True(HardwareResourceKeys.TryParse(key, out var info));
        Assert.Equal(kind, info.Kind);
    }

    [Theory]
    [InlineData("Hardware:0")]
    [InlineData("Hardware:0.XY3")]
    [InlineData("Hardware:0.DI")]
    [InlineData("DI3")]
    [InlineData("")]
    [InlineData(null)]
    public void Keys_that_name_no_resource_do_not_parse(string? key)
    {
        // None of these parse: a bare card, an unknown kind, a kind without an index, a channel
        // without a card, an empty key and null.
        Assert.False(HardwareResourceKeys.TryParse(key, out _));
    }

    [Fact]
    public void BuildDefaultCfg_flattens_io_axes_and_tcp_under_case_insensitive_keys()
    {
        var cfg = new SmallMachine().BuildDefaultCfg();

        // Lookups ignore case. Lead is stored as the double 5, and the unset MicroStep and
        // HomeDirection are left out, for nine entries in all.
        Assert.Equal(2, cfg["io:di:DOORCLOSED"]);
        Assert.Equal(0, cfg["IO:DO:valve"]);
        Assert.Equal(1, cfg["IO:AI:pressure"]);
        Assert.Equal((object?)1, cfg["Axis:lift:Index"]);
        Assert.Equal(5d, cfg["Axis:lift:Lead"]);
        Assert.Equal(3, cfg["Axis:lift:HomeMode"]);
        Assert.False(cfg.ContainsKey("Axis:lift:MicroStep"));
        Assert.False(cfg.ContainsKey("Axis:lift:HomeDirection"));
        Assert.Equal("127.0.0.1:5020", cfg["Comm:TCP:rf"]);
        Assert.Equal(9, cfg.Count);
        // No bindings are declared, so none are built.
        Assert.Empty(new SmallMachine().BuildHardwareBindingOptions().Bindings);
    }

    [Theory]
    [InlineData(0, 12.5, true)]
    [InlineData(-1, 12.5, false)]
    [InlineData(0, null, false)]
    public void A_point_has_a_vendor_default_only_with_an_axis_and_a_target(int axisNo, double? target, bool expected)
    {
        // An axis number of -1 or a missing target means there is no vendor default.
        Assert.Equal(expected, new PtDef("load", "Load") { AxisNo = axisNo, DefaultTarget = target }.HasVendorDefault);
    }
}
