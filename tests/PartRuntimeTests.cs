/*
 * Exercises building a part tree and initializing it. Lookups, parameter reads and type keys
 * ignore case, and nested ids join into dotted paths. A part's display name and owning station
 * come from its declaration, its type or its station. EnsureInitialized walks children and
 * referenced parts once and records failures, so they repeat without another attempt. It refuses
 * cycles, parts of other trees and parts never added to a tree. Rebuilding with the same catalog
 * and hardware retires the old tree, but not while one of its commands runs.
 */
using BRAVANIA.Equipment.Capabilities;
using BRAVANIA.Equipment.Parts;
using BRAVANIA.Stubs;
using Xunit;
using static BRAVANIA.Equipment.Tests.PartFixtures;

namespace BRAVANIA.Equipment.Tests;

public sealed class PartRuntimeTests
{
    /// <summary>
    /// The type key and parameter keys differ in case from those used to read them, so the tests
    /// below rely on case-insensitive matching.
    /// </summary>
    private static PartDecl Lid() => new()
    {
        Id = "lid",
        Type = "PLAIN",
        DisplayName = "Chamber lid",
        Params = new() { ["Travel"] = "12.5", ["cycles"] = "3", ["fast"] = "TRUE" },
        Parts = [Part("hinge", "plain")],
    };

    [Fact]
    public void Build_creates_the_configured_parts_and_the_tree_finds_them()
    {
        var tree = Build(Lid(), Valve());

        // "LID" finds the part declared as "lid".
        var lid = tree.GetRequired<PlainPart>("LID");
        var hinge = tree.Part<PlainPart>("lid.hinge")!;
        Assert.Equal(("lid", "lid", "Chamber lid", "Load"), (lid.Key, lid.Path, lid.DisplayName, lid.OwningStationKey));
        // The hinge has no DisplayName of its own, so it shows the description registered for its
        // type, and it inherits the "Load" station.
        Assert.Equal(("hinge", "lid.hinge", "Plain part", "Load"), (hinge.Key, hinge.Path, hinge.DisplayName, hinge.OwningStationKey));
        Assert.Same(lid, hinge.Parent);
        Assert.Equal([hinge], lid.Children);
        Assert.Equal([lid, hinge], tree.PartsOfType<PlainPart>());
        // Parents come before their children, and siblings keep declaration order.
        Assert.Equal(["lid", "lid.hinge", "valve"], tree.All().Select(part => part.Path));
        // A type mismatch yields null here, while GetRequired throws and names the requested type.
        Assert.Null(tree.Part<ValvePart>("lid"));
        Assert.Null(tree.Find(" "));
        Assert.Contains("不存在", Assert.Throws<InvalidOperationException>(() => tree.GetRequired<PlainPart>("nope")).Message);
        Assert.Contains("ValvePart", Assert.Throws<InvalidOperationException>(() => tree.GetRequired<ValvePart>("lid")).Message);
    }

    [Fact]
    public void Part_parameters_are_case_insensitive_and_typed_reads_fall_back()
    {
        var parameters = Build(Lid()).GetRequired<PlainPart>("lid").Params;

        Assert.Equal(12.5, parameters.GetDouble("travel", 0));
        Assert.Equal(3, parameters.GetInt("CYCLES", 0));
        Assert.True(parameters.GetBool("fast", false));
        // "12.5" does not parse as an integer, so the fallback 7 comes back; it is no boolean
        // either, so GetBool below returns its fallback true.
        Assert.Equal(7, parameters.GetInt("travel", 7));
        Assert.Equal(-1, parameters.GetDouble("missing", -1));
        Assert.True(parameters.GetBool("travel", true));
    }

    [Fact]
    public void Observation_tag_has_a_stable_device_path()
    {
        // The " lid " segment is trimmed in the path; the getter returns an int although the
        // declared type is String.
        var variable = PartObservation.DeviceTag("chamber", " lid ", "angle", "Angle", PartVariableType.String, () => 42, unit: "deg");

        Assert.Equal("device/chamber/lid/angle", variable.Path);
        // An empty part segment becomes "unknown".
        Assert.Equal("device/chamber/unknown/angle",
            PartObservation.DeviceTag("chamber", "", "angle", "Angle", PartVariableType.String, () => null).Path);
        // 200 is the poll interval when none is passed.
        Assert.Equal((42, "deg", 200), (variable.Getter(), variable.Unit, variable.PollIntervalMs));
    }

    [Fact]
    public void Catalog_refuses_a_type_key_twice_and_a_part_of_an_unknown_type()
    {
        var catalog = Catalog();

        // "VALVE" collides with the registered "valve", so type keys are compared without case.
        Assert.Throws<InvalidOperationException>(() => catalog.Register(new PartTypeDescriptor("VALVE", typeof(ValvePart), "Again")));
        var ex = Assert.Throws<InvalidOperationException>(() => Build(catalog, Hardware(), Part("pump", "turbo")));
        Assert.Contains("pump", ex.Message);
        Assert.Contains("turbo", ex.Message);
    }

    [Fact]
    public void EnsureInitialized_initializes_children_and_referenced_parts_once()
    {
        var tree = Build(Lid(), Part("pump", "plain"));
        var lid = tree.GetRequired<PlainPart>("lid");
        var pump = tree.GetRequired<PlainPart>("pump");
        // The lid has a hinge child, so one call must reach the lid, the hinge and the referenced
        // pump.
        lid.Refer(pump);

        lid.EnsureInitialized();
        // The second call must not run OnInitialize again; each part counts exactly one attempt.
        lid.EnsureInitialized();

        Assert.All(tree.PartsOfType<PlainPart>(), part =>
        {
            Assert.True(part.IsInitialized);
            Assert.Equal(1, part.Initializations);
            Assert.Null(part.InitializationError);
        });
    }

    [Fact]
    public void A_failing_part_fails_its_parent_and_stays_failed()
    {
        var lid = Lid();
        // GetBool reads "1" as true, so the hinge fails.
        lid.Parts[0].Params["fail"] = "1";
        var tree = Build(lid);
        var parent = tree.GetRequired<PlainPart>("lid");
        var hinge = tree.GetRequired<PlainPart>("lid.hinge");

        Assert.Contains("boom", Assert.Throws<InvalidOperationException>(parent.EnsureInitialized).Message);
        // The hinge already failed, so this rethrows the recorded failure; Initializations stays
        // at 1.
        Assert.Contains("boom", Assert.Throws<InvalidOperationException>(hinge.EnsureInitialized).Message);

        Assert.Equal(1, hinge.Initializations);
        Assert.Equal(PartInitializationState.Failed, hinge.InitializationState);
        Assert.Equal(PartInitializationState.Failed, parent.InitializationState);
        Assert.Contains("lid.hinge", hinge.InitializationError);
    }

    [Fact]
    public void A_reference_cycle_or_a_part_of_another_tree_fails_initialization()
    {
        var tree = Build(Part("a", "plain"), Part("b", "plain"));
        var a = tree.GetRequired<PlainPart>("a");
        var b = tree.GetRequired<PlainPart>("b");
        a.Refer(b);
        // a and b now refer to each other, which initialization reports as a cycle.
        b.Refer(a);
        Assert.Contains("循环", Assert.Throws<InvalidOperationException>(a.EnsureInitialized).Message);

        var foreign = Build(Part("c", "plain")).GetRequired<PlainPart>("c");
        var d = Build(Part("d", "plain")).GetRequired<PlainPart>("d");
        // d and c come from separate Build calls, hence separate trees.
        d.Refer(foreign);
        Assert.Contains("其他运行实例", Assert.Throws<InvalidOperationException>(d.EnsureInitialized).Message);
    }

    [Fact]
    public void A_part_outside_a_built_tree_is_not_ready()
    {
        var loose = new PlainPart();

        Assert.Contains("尚未加入运行设备树", Assert.Throws<InvalidOperationException>(loose.EnsureInitialized).Message);
        // The part is not ready, so the throwing delegate is never called and the failure arrives
        // as a result code instead of an exception.
        Assert.Equal("PartNotReady", loose.Command(_ => throw new InvalidOperationException()).Result.Code);
    }

    [Fact]
    public async Task Rebuilding_retires_the_old_tree_but_is_refused_while_a_command_runs()
    {
        var catalog = Catalog();
        var hardware = Hardware();
        var old = Build(catalog, hardware, Part("pump", "plain")).GetRequired<PlainPart>("pump");
        var release = new TaskCompletionSource<EqpCommandResult>();
        var running = old.Command(async _ => await release.Task);

        // This uses the same catalog and hardware as the old tree, whose command is still pending,
        // so the rebuild is refused and the old tree stays current.
        var refused = Assert.Throws<InvalidOperationException>(() => Build(catalog, hardware, Part("pump", "plain")));
        Assert.Contains("正在执行命令", refused.Message);
        Assert.True(old.IsCurrent);

        release.SetResult(EqpCommandResult.Succeeded("pump"));
        await running;
        // Once the command has finished, the same rebuild succeeds and retires the old tree.
        var current = Build(catalog, hardware, Part("pump", "plain")).GetRequired<PlainPart>("pump");

        Assert.False(old.IsCurrent);
        Assert.Contains("退出运行", old.InitializationError);
        // A retired part cannot initialize again; only the new part can.
        Assert.Throws<InvalidOperationException>(old.EnsureInitialized);
        current.EnsureInitialized();
        Assert.True(current.IsInitialized);
    }

    [Fact]
    public void A_port_configured_twice_marks_only_that_part_failed()
    {
        var valve = Valve();
        // A second entry for the Open port, spelled "OPEN", counts as a duplicate of "open".
        valve.Ports.Add(Port("OPEN", Core.Hardware.HardwareResourceKeyKind.DigitalOutput, Do1));
        var tree = Build(valve, Part("pump", "plain"));

        Assert.Contains("重复配置", Assert.Throws<InvalidOperationException>(tree.GetRequired<ValvePart>("valve").EnsureInitialized).Message);
        // The pump shares the tree, but the valve's failure leaves its initialization untouched.
        tree.GetRequired<PlainPart>("pump").EnsureInitialized();
    }
}
