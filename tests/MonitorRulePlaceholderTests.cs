using BRAVANIA.Equipment.Cfg;
using BRAVANIA.Plugin.SDK.Hardware;
using Xunit;

namespace BRAVANIA.Equipment.Tests;

public sealed class MonitorRulePlaceholderTests
{
    private static readonly Guid ValveId = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");
    private static readonly Guid DoorId = Guid.Parse("7c9e6679-7425-40de-944b-e07fc1f90ae7");

    private static EquipmentOptions Equipment() => new()
    {
        Stations =
        [
            new StationOptions
            {
                Key = "Load",
                Modules =
                [
                    new ModuleOptions
                    {
                        Key = "Chamber",
                        Components =
                        [
                            new ComponentOptions
                            {
                                Name = "Vent",
                                HardwareSlots =
                                [
                                    new HardwareSlotOptions { Id = ValveId, Key = "open", Kind = HardwareSlotKind.Do },
                                    new HardwareSlotOptions { Id = DoorId, Key = "Di_closed", Kind = HardwareSlotKind.Di },
                                    new HardwareSlotOptions { Id = Guid.Empty, Key = "spare", Kind = HardwareSlotKind.Do },
                                ],
                            },
                        ],
                    },
                ],
            },
        ],
    };

    [Fact]
    public void Resolve_replaces_a_slot_placeholder_with_the_resource_reference()
    {
        var json = MonitorRuleTemplatePlaceholders.Resolve(
            "{\"target\":\"$slot://Load/Chamber/Vent/do:open\"}", Equipment(), out var unresolved);

        // The do slot named open resolves to DigitalOutput followed by its id in D format.
        Assert.Equal("{\"target\":\"DigitalOutput:0f8fad5b-d9cb-469f-a165-70867728950e\"}", json);
        Assert.Empty(unresolved);
    }

    [Fact]
    public void Resolve_ignores_case_and_accepts_the_kind_prefixed_slot_key()
    {
        // Path and kind match regardless of case, and DI:closed finds the slot whose key is
        // Di_closed.
        var json = MonitorRuleTemplatePlaceholders.Resolve(
            "[\"$slot://load/CHAMBER/vent/DI:closed\"]", Equipment(), out var unresolved);

        Assert.Equal($"[\"DigitalInput:{DoorId:D}\"]", json);
        Assert.Empty(unresolved);
    }

    [Fact]
    public void Resolve_reports_each_unknown_placeholder_once_and_leaves_it_in_place()
    {
        // Three placeholders stay unresolved: a kind that does not match the slot, a slot with the
        // Guid.Empty id, and an unknown module. The duplicate is listed once, in order of first
        // appearance, and the template comes back unchanged.
        const string template =
            "[\"$slot://Load/Chamber/Vent/ai:open\",\"$slot://Load/Chamber/Vent/ai:open\"," +
            "\"$slot://Load/Chamber/Vent/do:spare\",\"$slot://Load/Other/Vent/do:open\"]";

        var json = MonitorRuleTemplatePlaceholders.Resolve(template, Equipment(), out var unresolved);

        Assert.Equal(template, json);
        Assert.Equal(
            ["$slot://Load/Chamber/Vent/ai:open", "$slot://Load/Chamber/Vent/do:spare", "$slot://Load/Other/Vent/do:open"],
            unresolved);
    }
}
