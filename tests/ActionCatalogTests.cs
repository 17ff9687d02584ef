/*
 * Tests equipment actions. A part built from the PartFixtures helpers hosts a replaceable action
 * set. Action keys trim their text, compare without case and refuse blanks and the separator.
 * Actions and action sets check their inputs. Binding dictionaries and the station implementation
 * registry are looked up by key.
 */
using BRAVANIA.Equipment.Actions;
using BRAVANIA.Equipment.Capabilities;
using Xunit;
using static BRAVANIA.Equipment.Tests.PartFixtures;

namespace BRAVANIA.Equipment.Tests;

public sealed class ActionCatalogTests
{
    /// <summary>
    /// The name is padded with spaces, and the tests expect "Start action" and "Vent action" back,
    /// so action names are expected to be trimmed. The handler returns a success carrying the key.
    /// </summary>
    private static EquipmentAction Action(string key) =>
        new(EquipmentActionKey.Parse(key), $" {key} action ", (_, _) => ValueTask.FromResult(EqpCommandResult.Succeeded(key)));

    [Fact]
    public async Task A_part_hosts_an_action_set_looked_up_by_case_insensitive_key()
    {
        var pump = Build(Part("pump", "plain")).GetRequired<PlainPart>("pump");
        // A freshly built part is expected to expose the shared EquipmentActionSet.Empty instance,
        // not a new empty set.
        Assert.Same(EquipmentActionSet.Empty, pump.Actions);

        pump.ReplaceActions(new EquipmentActionSet([Action("Start"), Action("Stop")]));

        // " START " is expected to find the action registered as "Start": the key is trimmed and
        // compared without case.
        var start = pump.Actions.GetRequired(EquipmentActionKey.Parse(" START "));
        Assert.Equal(("pump", "Start action"), (pump.ActionOwner, start.Name));
        Assert.True((await start.ExecuteAsync(null, default)).IsSuccess);
        // All is expected to keep the order the actions were given in.
        Assert.Equal(["Start", "Stop"], pump.Actions.All.Select(action => action.Key.Value));
        Assert.Throws<ArgumentNullException>(() => pump.ReplaceActions(null!));
    }

    [Fact]
    public void Action_keys_are_trimmed_compared_without_case_and_refuse_blanks_and_the_separator()
    {
        var key = EquipmentActionKey.Parse(" OpenChamber ");

        Assert.Equal("OpenChamber", key.ToString());
        Assert.True(key == new EquipmentActionKey("openchamber"));
        Assert.Equal(key.GetHashCode(), new EquipmentActionKey("OPENCHAMBER").GetHashCode());
        Assert.True(default(EquipmentActionKey).IsEmpty);
        Assert.Equal(string.Empty, default(EquipmentActionKey).ToString());
        Assert.Throws<ArgumentException>(() => EquipmentActionKey.Parse(" "));
        Assert.Throws<ArgumentException>(() => EquipmentActionKey.Parse("a|b"));
        Assert.True(EquipmentActionKey.TryParse("Vent", out var vent) && vent.Value == "Vent");
        // The || makes the assert fail if TryParse returns true or if the out key is not left
        // empty.
        Assert.False(EquipmentActionKey.TryParse(" a|b ", out var bad) || !bad.IsEmpty);
        Assert.False(EquipmentActionKey.TryParse(null, out _));
    }

    [Fact]
    public void Actions_need_a_key_a_name_and_a_handler()
    {
        EquipmentActionHandler handler = (_, _) => ValueTask.FromResult(EqpCommandResult.Succeeded("x"));

        Assert.Throws<ArgumentException>(() => new EquipmentAction(default, "name", handler));
        Assert.Throws<ArgumentException>(() => new EquipmentAction(EquipmentActionKey.Parse("k"), " ", handler));
        Assert.Throws<ArgumentNullException>(() => new EquipmentAction(EquipmentActionKey.Parse("k"), "name", null!));
    }

    [Fact]
    public void Action_sets_refuse_duplicate_keys_and_report_missing_ones()
    {
        var set = new EquipmentActionSet([Action("Vent")]);

        Assert.Throws<InvalidOperationException>(() => new EquipmentActionSet([Action("Vent"), Action("VENT")]));
        Assert.True(set.TryGet(EquipmentActionKey.Parse("vent"), out var found) && found!.Name == "Vent action");
        // A default key is expected to miss without throwing and to leave the out value null,
        // whereas GetRequired(default) throws ArgumentException.
        Assert.False(set.TryGet(default, out var none) || none is not null);
        Assert.Throws<KeyNotFoundException>(() => set.GetRequired(EquipmentActionKey.Parse("Pump")));
        Assert.Throws<ArgumentException>(() => set.GetRequired(default));
        Assert.Empty(EquipmentActionSet.Empty.All);
    }

    [Fact]
    public void Binding_lookup_reports_missing_bindings()
    {
        var flow = Guid.NewGuid();
        var bindings = new Dictionary<EquipmentActionKey, EquipmentActionBinding>
        {
            [VacChamberAction.VentChamber.ToActionKey()] = new(flow, EquipmentActionState.Configured),
        };

        // Lookup with "ventchamber" relies on the case-insensitive equality and hash code of keys,
        // checked at 619–620.
        Assert.Equal(flow, bindings.GetRequired(EquipmentActionKey.Parse("ventchamber")).FlowId);
        Assert.Throws<KeyNotFoundException>(() => bindings.GetRequired(VacChamberAction.OpenChamber.ToActionKey()));
        Assert.Throws<ArgumentException>(() => bindings.GetRequired(default));
    }

    [Fact]
    public void Station_implementations_register_by_case_insensitive_key()
    {
        var implementation = new object();
        // The registry is static, so Clear at the end resets it for other tests; AssemblyInfo
        // disables parallel test runs for this reason.
        StationActionImplementations.Register("Load", implementation);

        Assert.Same(implementation, StationActionImplementations.Find("LOAD"));
        Assert.Throws<ArgumentException>(() => StationActionImplementations.Register(" ", implementation));
        StationActionImplementations.Clear();
        Assert.Null(StationActionImplementations.Find("Load"));
    }
}
