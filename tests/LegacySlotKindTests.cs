/*
 * Checks FunctionalSlotKindCompat, which maps ResourceKind to and from the legacy slot numbers and
 * parses names. Also checks the two JSON converters built on it: both read names, numbers and
 * null, but the Newtonsoft one writes the legacy number while the System.Text.Json one writes the
 * member name.
 */
using BRAVANIA.Core.Resources;
using BRAVANIA.Equipment.Cfg;
using Xunit;

namespace BRAVANIA.Equipment.Tests;

public sealed class LegacySlotKindTests
{
    [Theory]
    [InlineData(0, ResourceKind.AxisMotion)]
    [InlineData(2, ResourceKind.VacuumGauge)]
    [InlineData(12, ResourceKind.Accumeter)]
    public void Legacy_numbers_map_by_the_old_table_and_write_back(long number, ResourceKind kind)
    {
        // Table rows must survive a round trip: 12 parses to Accumeter, and Accumeter writes back
        // as 12.
        Assert.Equal(kind, FunctionalSlotKindCompat.ParseNumber(number));
        Assert.Equal(number, FunctionalSlotKindCompat.ToLegacyNumber(kind));
    }

    [Fact]
    public void Names_parse_without_case_and_a_member_name_is_not_rewritten_by_the_alias()
    {
        // Surrounding spaces are trimmed and case is ignored, so " flowmeter " gives Flowmeter.
        Assert.Equal(ResourceKind.Flowmeter, FunctionalSlotKindCompat.ParseName(" flowmeter "));
        Assert.Equal(ResourceKind.VacuumGauge, FunctionalSlotKindCompat.ParseName("vacuumgauge"));
        // Unknown names are refused with JsonException, and so is the empty name made by slicing
        // "12" to nothing.
        Assert.Throws<System.Text.Json.JsonException>(() => FunctionalSlotKindCompat.ParseName("Laser"));
        Assert.Throws<System.Text.Json.JsonException>(() => FunctionalSlotKindCompat.ParseName("12"[..0]));
    }

    [Fact]
    public void Numbers_outside_the_table_use_the_unified_enum_or_are_refused()
    {
        // 19 lies outside the legacy table and is cast straight to ResourceKind; negative numbers
        // and numbers too large for the enum are refused.
        Assert.Equal((ResourceKind)19, FunctionalSlotKindCompat.ParseNumber(19));
        Assert.Throws<System.Text.Json.JsonException>(() => FunctionalSlotKindCompat.ParseNumber(-1));
        Assert.Throws<System.Text.Json.JsonException>(() => FunctionalSlotKindCompat.ParseNumber(long.MaxValue));
        // DigitalInput has no legacy number, so writing it back throws.
        Assert.Throws<System.Text.Json.JsonException>(() => FunctionalSlotKindCompat.ToLegacyNumber(ResourceKind.DigitalInput));
    }

    /// <summary>
    /// One property carries both converter attributes, so each serializer below picks up its own
    /// converter.
    /// </summary>
    private sealed class Slot
    {
        [Newtonsoft.Json.JsonConverter(typeof(FunctionalSlotKindNewtonsoftConverter))]
        [System.Text.Json.Serialization.JsonConverter(typeof(FunctionalSlotKindSystemTextJsonConverter))]
        public ResourceKind Kind { get; set; }
    }

    [Fact]
    public void Newtonsoft_converter_reads_names_numbers_and_null_and_writes_legacy_numbers()
    {
        Assert.Equal(ResourceKind.Manometer, Newtonsoft.Json.JsonConvert.DeserializeObject<Slot>("{\"Kind\":\"Manometer\"}")!.Kind);
        // Newtonsoft reads legacy 6 as DiscretePump and null as AxisMotion, and writes Flowmeter
        // as 4; a boolean token fails with JsonSerializationException.
        Assert.Equal(ResourceKind.DiscretePump, Newtonsoft.Json.JsonConvert.DeserializeObject<Slot>("{\"Kind\":6}")!.Kind);
        Assert.Equal(ResourceKind.AxisMotion, Newtonsoft.Json.JsonConvert.DeserializeObject<Slot>("{\"Kind\":null}")!.Kind);
        Assert.Equal("{\"Kind\":4}", Newtonsoft.Json.JsonConvert.SerializeObject(new Slot { Kind = ResourceKind.Flowmeter }));
        Assert.Throws<Newtonsoft.Json.JsonSerializationException>(() => Newtonsoft.Json.JsonConvert.DeserializeObject<Slot>("{\"Kind\":true}"));
    }

    [Fact]
    public void System_text_json_converter_reads_names_numbers_and_null_and_writes_names()
    {
        // System.Text.Json writes the name, so this round trip reads back its own output. It reads
        // 11 as Baraometer, and fractional or array tokens throw JsonException.
        var vacuum = System.Text.Json.JsonSerializer.Serialize(new Slot { Kind = ResourceKind.VacuumGauge });
        Assert.Equal(ResourceKind.VacuumGauge, System.Text.Json.JsonSerializer.Deserialize<Slot>(vacuum)!.Kind);
        Assert.Equal(ResourceKind.Baraometer, System.Text.Json.JsonSerializer.Deserialize<Slot>("{\"Kind\":11}")!.Kind);
        Assert.Equal(ResourceKind.AxisMotion, System.Text.Json.JsonSerializer.Deserialize<Slot>("{\"Kind\":null}")!.Kind);
        Assert.Equal("{\"Kind\":\"Flowmeter\"}", System.Text.Json.JsonSerializer.Serialize(new Slot { Kind = ResourceKind.Flowmeter }));
        Assert.Throws<System.Text.Json.JsonException>(() => System.Text.Json.JsonSerializer.Deserialize<Slot>("{\"Kind\":1.5}"));
        Assert.Throws<System.Text.Json.JsonException>(() => System.Text.Json.JsonSerializer.Deserialize<Slot>("{\"Kind\":[]}"));
    }
}
