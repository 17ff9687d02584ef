/*
 * Tests helpers that read and repair EquipmentOptions. These cover part and port path enumeration,
 * migration of legacy resource kinds and hardware slot binding resolution. They also cover the
 * backfill of hardware and functional slots from templates, module and point creation from
 * templates, and SlotMapDef positions and index checks.
 */
using System.Text.Json;
using BRAVANIA.Core.Hardware;
using BRAVANIA.Core.Resources;
using BRAVANIA.Equipment.Cfg;
using BRAVANIA.Equipment.Parts;
using BRAVANIA.Plugin.SDK;
using Xunit;
using static BRAVANIA.Equipment.Tests.PartFixtures;

namespace BRAVANIA.Equipment.Tests;

public sealed class EquipmentOptionsToolsTests
{
    [Fact]
    public void Options_enumerate_part_and_port_paths_and_find_parts_without_case()
    {
        var options = Options(Part("lid", "plain", Valve("vent")), Part("pump", "plain"));

        Assert.Equal(["lid", "lid.vent", "pump"], options.EnumerateParts().Select(part => part.Path));
        Assert.Equal("lid.vent.open", options.EnumeratePorts().First().Path);
        // Five ports are expected across the whole tree, enumerated with full dotted paths
        // starting from lid.vent.open.
        Assert.Equal(5, options.EnumeratePorts().Count());
        Assert.Equal("vent", options.GetRequiredPart("LID.VENT").Id);
        // pump is declared at the top level, so "lid.pump" is missing and the error names that
        // path.
        Assert.Contains("lid.pump", Assert.Throws<InvalidOperationException>(() => options.GetRequiredPart("lid.pump")).Message);
    }

    [Fact]
    public void Migration_corrects_kinds_that_the_key_contradicts_and_counts_them()
    {
        var vent = Part("vent", "valve");
        // "open" is declared as Motion while its key is a DO key, so its kind is expected to be
        // corrected. "closed" already matches. "pad-a" is not a hardware key and is left alone.
        // "spare" is unbound.
        vent.Ports =
        [
            new PartPortConfiguration { Key = "open", Resource = new(HardwareResourceKeyKind.Motion, Do0) },
            new PartPortConfiguration { Key = "closed", Resource = new(HardwareResourceKeyKind.DigitalInput, Di0) },
            new PartPortConfiguration { Key = "custom", Resource = new(HardwareResourceKeyKind.Motion, "pad-a") },
            new PartPortConfiguration { Key = "spare", UnboundReason = "none" },
        ];
        var options = Options(vent);
        // Motion with an AI key is expected to become AnalogInput, and DigitalInput with an axis
        // key to become Motion. The Motion resource with an axis key already matches.
        options.Stations[0].Modules[0].HardwareResources =
        [
            new(HardwareResourceKeyKind.Motion, Ai0),
            new(HardwareResourceKeyKind.Motion, HardwareResourceKeys.Axis(0, 1)),
            new(HardwareResourceKeyKind.DigitalInput, HardwareResourceKeys.Axis(0, 2)),
        ];

        // 3 = the corrected port plus the two corrected module resources. The second run at 933
        // finds nothing to change.
        Assert.Equal(3, ResourceKindMigration.TranslateLegacyResourceKinds(options));

        Assert.Equal(
            [HardwareResourceKeyKind.AnalogInput, HardwareResourceKeyKind.Motion, HardwareResourceKeyKind.Motion],
            options.Stations[0].Modules[0].HardwareResources.Select(resource => resource.Kind));
        // A corrected port also records the kind the key implies in ExpectedKind. The unchanged
        // "closed" port keeps it null.
        Assert.Equal((HardwareResourceKeyKind.DigitalOutput, HardwareResourceKeyKind.DigitalOutput), (vent.Ports[0].Resource.Kind, vent.Ports[0].ExpectedKind));
        Assert.Null(vent.Ports[1].ExpectedKind);
        Assert.Equal(HardwareResourceKeyKind.Motion, vent.Ports[2].Resource.Kind);
        Assert.Equal(0, ResourceKindMigration.TranslateLegacyResourceKinds(options));
    }

    /// <summary>
    /// Slot keys are generated as s0, s1, … by position, which the backfill test below relies on.
    /// </summary>
    private static ComponentOptions Component(params (HardwareSlotKind Kind, string? Value)[] slots) => new()
    {
        HardwareSlots = [.. slots.Select((slot, index) => new HardwareSlotOptions { Key = $"s{index}", Kind = slot.Kind, BoundValue = slot.Value })],
    };

    [Fact]
    public void Bindings_resolve_distinct_numbers_per_kind_and_tcp_names()
    {
        // Twelve slots: " 1 " is trimmed and merges with "1", and "RF" merges with "rf" without
        // case, keeping the first spelling. "-1", "x", blank and null resolve to no number.
        var component = Component(
            (HardwareSlotKind.Axis, "1"), (HardwareSlotKind.Axis, " 1 "), (HardwareSlotKind.Di, "3"), (HardwareSlotKind.Do, "4"),
            (HardwareSlotKind.Ai, "5"), (HardwareSlotKind.Ao, "6"), (HardwareSlotKind.Tcp, "rf"), (HardwareSlotKind.Tcp, "RF"),
            (HardwareSlotKind.Di, "-1"), (HardwareSlotKind.Do, "x"), (HardwareSlotKind.Ai, " "), (HardwareSlotKind.Ao, null));

        var bindings = ComponentHardwareSlots.ResolveBindings(component);

        Assert.Equal([1], bindings.AxisNumbers);
        Assert.Equal([3, 4, 5, 6], bindings.InputPoints.Concat(bindings.OutputPoints).Concat(bindings.AnalogInputChannels).Concat(bindings.AnalogOutputChannels));
        Assert.Equal(["rf"], bindings.TcpNames);
        // 10 of the 12 slots are expected to be counted. Only the " " and null values are left
        // out; the duplicates and the unparsable "-1" and "x" are kept.
        Assert.Equal(10, ComponentHardwareSlots.CountBindings(component));
    }

    [Fact]
    public void Template_backfill_adds_only_missing_keys_as_fresh_copies()
    {
        var component = Component((HardwareSlotKind.Do, "2"));
        var template = new HardwareSlotOptions { Id = Guid.NewGuid(), Key = "s1", Name = "Close", Kind = HardwareSlotKind.Do, Required = true };

        // "S0" matches the existing "s0" without case, so it is not added and its "9" is not
        // applied. "s1" is added. The null entry and the blank key are skipped. True reports that
        // something was added, and the repeat at 964 adds nothing.
        Assert.True(ComponentHardwareSlots.EnsureTemplateSlots(component, [new() { Key = "S0", BoundValue = "9" }, template, null!, new() { Key = " " }]));
        Assert.False(ComponentHardwareSlots.EnsureTemplateSlots(component, [template]));

        Assert.Equal(["s0", "s1"], component.HardwareSlots.Select(slot => slot.Key));
        Assert.Equal("2", component.HardwareSlots[0].BoundValue);
        var added = component.HardwareSlots[1];
        // The added slot is a fresh copy with its own Id, not the template instance.
        Assert.NotEqual(template.Id, added.Id);
        Assert.Equal((template.Name, template.Kind, template.Required), (added.Name, added.Kind, added.Required));
    }

    [Fact]
    public void Functional_slot_backfill_clones_bindings_and_parameters()
    {
        var component = new ComponentOptions { FunctionalSlots = [new() { Key = "gauge" }] };
        var template = new FunctionalSlotOptions
        {
            Key = "flow", Kind = ResourceKind.Flowmeter, ModelId = "mfc-1",
            Bindings = new() { ["modbus"] = JsonSerializer.SerializeToElement(3) },
        };

        // "GAUGE" matches the existing "gauge", so only "flow" is added. Its Bindings are expected
        // to be a separate dictionary whose keys ignore case.
        Assert.True(ComponentFunctionalSlots.EnsureTemplateSlots(component, [new() { Key = "GAUGE" }, template]));

        var added = component.FunctionalSlots[1];
        Assert.Equal((ResourceKind.Flowmeter, "mfc-1", 3), (added.Kind, added.ModelId, added.Bindings["MODBUS"].GetInt32()));
        Assert.NotSame(template.Bindings, added.Bindings);
        Assert.False(ComponentFunctionalSlots.EnsureTemplateSlots(component, [template]));
    }

    [Fact]
    public void Module_template_creates_a_module_with_copied_parts_and_default_parameters()
    {
        var lid = Part("lid", "plain", Part("hinge", "plain"));
        lid.Params["travel"] = "12";
        var template = new EqpModuleTemplate
        {
            TemplateId = "vac", DefaultModuleKey = "chamber", Parts = [lid],
            Parameters = [EqpModuleParamTemplate.Create("baseTemp", "Base temperature", 21.5, unit: "℃")],
        };

        var module = template.CreateModule();
        // Changing the new module's hinge must leave the template's lid untouched (checked at
        // 1007), which shows the parts are copied deeply.
        module.Parts[0].Parts[0].Id = "changed";

        // The key comes from DefaultModuleKey, the name takes a fixed default and a non-empty Id
        // is generated.
        Assert.Equal(("chamber", "新模组", "vac"), (module.Key, module.Name, module.TemplateId));
        Assert.NotEqual(Guid.Empty, module.Id);
        Assert.Equal("hinge", lid.Parts[0].Id);
        Assert.Equal("12", module.Parts[0].Params["TRAVEL"]);
        Assert.Equal(21.5, module.Parameters["baseTemp"].GetDouble());
        // Create records the value type "Double" from the 21.5 default.
        Assert.Equal(("Double", "℃"), (template.Parameters[0].ValueType, template.Parameters[0].Unit));
    }

    [Fact]
    public void Point_template_creates_a_point_with_its_motion_defaults()
    {
        var point = new EqpPointTemplate { Description = "load", AccelerationMmPerSec2 = 80 }.CreatePoint();

        // Only the acceleration is set on the template; speed 100 and deceleration 50 are expected
        // defaults.
        Assert.Equal(("load", 100d, 80d, 50d), (point.Description, point.Speed, point.Acceleration, point.Deceleration));
    }

    [Theory]
    [InlineData(1, 1, 10.0)]
    [InlineData(1, 3, 14.5)]
    [InlineData(-1, 3, 6.5)]
    [InlineData(1, 5, 18.0)]
    public void Slot_positions_step_by_pitch_in_the_direction_and_add_offsets(int direction, int index, double expected)
    {
        // Indexes count from 1. Direction 1, index 3 gives 10 + (3−1)·2 = 14, plus Offsets[2] 0.5,
        // which is 14.5. Direction −1 gives 10 − 4 + 0.5 = 6.5. Index 5 gives 18 with no offset
        // even though it lies past Count.
        var map = new SlotMapDef { Origin = 10, Pitch = 2, Direction = direction, Count = 4, Offsets = [0, 0, 0.5] };

        // Compared to 9 decimal places so floating-point rounding does not fail the test.
        Assert.Equal(expected, map.PositionOf(index), 9);
    }

    [Theory]
    [InlineData(4, 0, false)]
    [InlineData(4, 1, true)]
    [InlineData(4, 4, true)]
    [InlineData(4, 5, false)]
    [InlineData(0, 99, true)]
    public void Slot_indexes_are_valid_within_the_count_from_the_base(int count, int index, bool valid)
    {
        // With Count 4, only 1 through 4 are valid. A Count of 0 is expected to accept any index,
        // as the 99 row shows.
        Assert.Equal(valid, new SlotMapDef { Count = count }.IsValidIndex(index));
    }
}
