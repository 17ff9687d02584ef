// A host in brief: declare a machine, build its part tree on the simulated IO cards from stubs/,
// open the operation boundary and run a part command inside and outside an operation.
using BRAVANIA.Core.Hardware;
using BRAVANIA.Equipment.Capabilities;
using BRAVANIA.Equipment.Cfg;
using BRAVANIA.Equipment.Operation;
using BRAVANIA.Equipment.Parts;
using BRAVANIA.Motion.Abstractions;
using BRAVANIA.Plugin.SDK.Hardware;
using BRAVANIA.Stubs;

var machine = new DemoMachine();
var options = EqpDslBuilder.Create(machine, "Demo coater")
    .Station("Load", "Load station", station => station
        .Module("Chamber", module => module.Part("vent", "VentValve", "Vent valve")))
    .Build();
var ventOutput = HardwareResourceKeys.Io("DO", machine.CardId, 0);
options.GetRequiredPart("vent").Ports.Add(new PartPortConfiguration
{
    Key = "Valve",
    Resource = new HardwareResourceRef(HardwareResourceKeyKind.DigitalOutput, ventOutput),
});

var catalog = new PartTypeCatalog();
catalog.Register(new PartTypeDescriptor("VentValve", typeof(VentValve), "Vent valve"));
var hardware = new SimulatedIoCards(machine.BuildMotionConfig());
var tree = catalog.Build(options, hardware, new SimulatedCommService());
var vent = tree.GetRequired<VentValve>("vent");

EquipmentOperation.Install(new AllowAllAdjudicator());
using (EquipmentOperation.Begin(EquipmentOperationSource.Manual, "Chamber"))
{
    var opened = await vent.OpenAsync(CancellationToken.None);
    Console.WriteLine($"Inside an operation:  {opened.Status} {opened.Code}");
    Console.WriteLine($"Simulated {ventOutput} ({hardware.Do(ventOutput).Name}) = {hardware.Do(ventOutput).Read()}");
}

var outside = await vent.OpenAsync(CancellationToken.None);
Console.WriteLine($"Outside an operation: {outside.Status} {outside.Code}: {outside.Message}");

/// <summary>The machine's IO layout: one DI and two DO on card 0.</summary>
internal sealed class DemoMachine : MachineHardwareDef
{
    public override string MachineId => "Demo";
    public override IReadOnlyList<DiDef> Di => [new(0, "doorClosed", "Door closed")];
    public override IReadOnlyList<DoDef> Do => [new(0, "ventValve", "Vent valve"), new(1, "lamp", "Lamp")];
}

/// <summary>A vent valve part: one digital output port, opened through the operation boundary.</summary>
internal sealed class VentValve : PartBase
{
    public Port<Do> Valve { get; set; } = null!;

    protected override void OnInitialize() { }

    public ValueTask<EqpCommandResult> OpenAsync(CancellationToken cancellationToken) =>
        this.Run("VentFault", cancellationToken, _ =>
        {
            Valve.Set(true);
            return ValueTask.FromResult(EqpCommandResult.Succeeded(Path));
        });
}

/// <summary>A plain adjudicator: the equipment allows every owner to operate.</summary>
internal sealed class AllowAllAdjudicator : IEquipmentOperationAdjudicator
{
    public void Adjudicate(EquipmentOperationSource owner, string? resource) { }
}
