/*
 * Test fixtures that build part trees from declarations. The catalog registers the "plain" and
 * "valve" part types. Options wraps declared parts into one station "Load" with one module
 * "Chamber", and Build hands those options, simulated I/O cards and a simulated comm service to
 * the catalog. TestMachine supplies the hardware definition the simulated cards are built from,
 * and Valve() points its ports at the resource keys declared here. PlainPart and FakeUsageRecorder
 * let tests observe initialization attempts and counted usage.
 */
using BRAVANIA.Core.Hardware;
using BRAVANIA.Equipment.Capabilities;
using BRAVANIA.Equipment.Cfg;
using BRAVANIA.Equipment.Maintenance;
using BRAVANIA.Equipment.Parts;
using BRAVANIA.Motion.Abstractions;
using BRAVANIA.Plugin.SDK.Hardware;
using BRAVANIA.Stubs;

namespace BRAVANIA.Equipment.Tests;

/// <summary>A part without ports: counts its initializations, fails when its "fail" parameter is set.</summary>
internal sealed class PlainPart : PartBase
{
    public int Initializations { get; private set; }

    protected override void OnInitialize()
    {
        // Counted before the fail check, so a failing attempt still shows as one initialization.
        Initializations++;
        if (Params.GetBool("fail", false)) throw new InvalidOperationException("boom");
    }

    /// <summary>
    /// Replaces the referenced parts, which initialization also walks; the runtime tests use it to
    /// build reference cycles and links into other trees.
    /// </summary>
    public void Refer(params IPart[] parts) => ReferencedParts = parts;

    public ValueTask<EqpCommandResult> Command(
        Func<CancellationToken, ValueTask<EqpCommandResult>> work, CancellationToken cancellationToken = default) =>
        RunCommandAsync("PlainFault", cancellationToken, work);
}

/// <summary>A valve with declared ports and slots, bound by the part catalog.</summary>
internal sealed class ValvePart : PartBase
{
    /// <summary>
    /// Open carries no OptionalPort attribute, unlike Reverse and Closed.
    /// </summary>
    public Port<Do> Open { get; set; } = null!;
    [OptionalPort] public Port<Do> Reverse { get; set; } = null!;
    [OptionalPort] public Port<Di> Closed { get; set; } = null!;
    /// <summary>
    /// Valve() configures Pressure and Setpoint but has no entry for Lamp.
    /// </summary>
    public ResourceSlot<IAnalogInput> Pressure { get; set; } = null!;
    public ResourceSlot<IAnalogOutput> Setpoint { get; set; } = null!;
    public ResourceSlot<IDigitalOutput> Lamp { get; set; } = null!;

    protected override void OnInitialize() { }
}

internal sealed class FakeUsageRecorder : IHardwareUsageRecorder
{
    public List<(string Path, string Metric, long Amount)> Increments { get; } = [];

    public bool TryIncrement(string resourcePath, string metricKey, long amount = 1)
    {
        // Every call is recorded and reported as accepted; the other members throw, so an
        // unexpected call fails the test.
        Increments.Add((resourcePath, metricKey, amount));
        return true;
    }

    public void Register(HardwareUsageCounterDefinition definition) => throw new NotSupportedException();
    public bool TryReset(string counterId) => throw new NotSupportedException();
    public IReadOnlyList<HardwareUsageCounterSnapshot> GetCounters() => throw new NotSupportedException();
}

internal sealed class TestMachine : MachineHardwareDef
{
    public override string MachineId => "Test";
    public override IReadOnlyList<DiDef> Di => [new(0, "closed", "Closed")];
    /// <summary>
    /// This list has two entries where the others have one; Valve() uses both, as Do0 and Do1.
    /// </summary>
    public override IReadOnlyList<DoDef> Do => [new(0, "open", "Open"), new(1, "reverse", "Reverse")];
    public override IReadOnlyList<AiDef> Ai => [new(0, "pressure", "Pressure")];
    public override IReadOnlyList<AoDef> Ao => [new(0, "setpoint", "Setpoint")];
}

internal static class PartFixtures
{
    public static readonly string Di0 = HardwareResourceKeys.Io("DI", 0, 0);
    public static readonly string Do0 = HardwareResourceKeys.Io("DO", 0, 0);
    public static readonly string Do1 = HardwareResourceKeys.Io("DO", 0, 1);
    public static readonly string Ai0 = HardwareResourceKeys.Io("AI", 0, 0);
    public static readonly string Ao0 = HardwareResourceKeys.Io("AO", 0, 0);

    /// <summary>
    /// Each call builds new simulated cards from TestMachine's definition.
    /// </summary>
    public static SimulatedIoCards Hardware() => new(new TestMachine().BuildMotionConfig());

    public static PartTypeCatalog Catalog()
    {
        var catalog = new PartTypeCatalog();
        catalog.Register(new PartTypeDescriptor("plain", typeof(PlainPart), "Plain part"));
        catalog.Register(new PartTypeDescriptor("valve", typeof(ValvePart), "Valve"));
        return catalog;
    }

    /// <summary>
    /// A port entry pairs a key with a resource reference; the runtime tests treat "OPEN" as a
    /// duplicate of "open", so keys are compared without case.
    /// </summary>
    public static PartPortConfiguration Port(string key, HardwareResourceKeyKind kind, string resourceKey) =>
        new() { Key = key, Resource = new HardwareResourceRef(kind, resourceKey) };

    /// <summary>
    /// Children become nested parts whose paths join this id with a dot, as in "lid.hinge".
    /// </summary>
    public static PartDecl Part(string id, string type, params PartDecl[] children) =>
        new() { Id = id, Type = type, Parts = [.. children] };

    public static EquipmentOptions Options(params PartDecl[] parts) => new()
    {
        Stations = [new StationOptions { Key = "Load", Modules = [new ModuleOptions { Key = "Chamber", Parts = [.. parts] }] }],
    };

    public static PartDecl Valve(string id = "valve") => new()
    {
        Id = id,
        Type = "valve",
        Ports =
        [
            Port("open", HardwareResourceKeyKind.DigitalOutput, Do0),
            Port("Reverse", HardwareResourceKeyKind.DigitalOutput, Do1),
            Port("Closed", HardwareResourceKeyKind.DigitalInput, Di0),
            Port("Pressure", HardwareResourceKeyKind.AnalogInput, Ai0),
            Port("Setpoint", HardwareResourceKeyKind.AnalogOutput, Ao0),
        ],
    };

    /// <summary>
    /// This overload passes no usage recorder; PartCommandTests calls the catalog directly to
    /// supply one.
    /// </summary>
    public static PartTree Build(PartTypeCatalog catalog, SimulatedIoCards hardware, params PartDecl[] parts) =>
        catalog.Build(Options(parts), hardware, new SimulatedCommService());

    /// <summary>
    /// Each call uses a new catalog and new hardware, so two calls yield independent trees.
    /// </summary>
    public static PartTree Build(params PartDecl[] parts) => Build(Catalog(), Hardware(), parts);
}
