/*
 * Declares the device capabilities that parts can offer, such as cylinders, code readers, flow
 * meters, heater zones, mass flow controllers, plasma supplies, pressure controllers, valves,
 * signal towers, vacuum chambers, gauges and pumps, together with their state enums. Most commands
 * return an EqpCommandResult. The Io variants add the digital or analog outputs that drive the
 * device. A vacuum chamber ties the others together by holding an optional pump, gauge and
 * pressure controller plus lists of valves, gas lines and power supplies.
 */
using BRAVANIA.Equipment.Actions;
using BRAVANIA.Equipment.Parts;
using BRAVANIA.Motion.Abstractions;

namespace BRAVANIA.Equipment.Capabilities;

/// <summary>
/// Unknown is 0, so a default or unset value reads as Unknown and not as a position.
/// </summary>
public enum CylinderState
{
    Unknown = 0,
    Retracted = 1,
    Moving = 2,
    Extended = 3,
    Faulted = 4
}

/// <summary>
/// Disabled is 0, so a default zone state reads as disabled.
/// </summary>
public enum HeaterZoneState
{
    Disabled = 0,
    Enabled = 1,
    Faulted = 2
}

public enum PlasmaPowerSupplyKind
{
    Rf,
    Microwave,
    Dc
}

/// <summary>
/// Disabled is 0, so a default supply state reads as disabled. Interlocked is a separate state from
/// Faulted.
/// </summary>
public enum PlasmaPowerSupplyState
{
    Disabled = 0,
    Enabled = 1,
    Interlocked = 2,
    Faulted = 3
}

/// <summary>
/// No values are given explicitly, so Position is 0 and is the default. IPressureCtrl.AcceptedMode
/// wraps this enum in a nullable, so having no mode stays distinct from Position.
/// </summary>
public enum PressureCtrlMode
{
    Position,
    Pressure,
    Closed
}

public enum ProcessValveState
{
    Unknown = 0,
    Closed = 1,
    Open = 2,
    Moving = 3,
    Faulted = 4
}

public enum VacChamberState
{
    Unknown = 0,
    AtAtm = 1,
    Pumping = 2,
    UnderVac = 3,
    Venting = 4,
    Processing = 5,
    LeakChecking = 6,
    Fault = 7
}

/// <summary>
/// Each scope is wider than the one before: the chamber only, then the chamber with the gas line,
/// then the gas line out to the facility.
/// </summary>
public enum VacLeakCheckScope
{
    ChamberOnly = 0,
    ChamberAndGasline = 1,
    ChamberAndGaslineToFacility = 2
}

/// <summary>
/// Unknown is -1 and not 0, so default(VacPumpState) is Stopped. A pump state that is never set
/// therefore reads as stopped, not unknown.
/// </summary>
public enum VacPumpState
{
    Unknown = -1,
    Stopped = 0,
    Starting = 1,
    Running = 2,
    Faulted = 3
}

public interface ICodeReader : IEquipmentCapability, IPart
{
    [Action("读码")]
    ValueTask<EqpCommandResult> ReadAsync(CancellationToken cancellationToken);
}

public interface ICylinder : IEquipmentCapability, IPart
{
    CylinderState State { get; }
    bool IsExtended { get; }
    bool IsRetracted { get; }
    bool FeedbackFault { get; }

    [Action("伸出")]
    ValueTask<EqpCommandResult> ExtendAsync(CancellationToken cancellationToken);

    [Action("缩回")]
    ValueTask<EqpCommandResult> RetractAsync(CancellationToken cancellationToken);
}

/// <summary>
/// Adds the two digital outputs behind the cylinder, one for advancing and one for retracting.
/// </summary>
public interface ICylinderIo : ICylinder, IEquipmentCapability, IPart
{
    IDigitalOutput Advance { get; }
    IDigitalOutput Retract { get; }
}

public interface IFlowMeter : IEquipmentCapability, IPart
{
    FlowRate MaximumFlow { get; }
    FlowRate ActualFlow { get; }
    bool HasSetpoint { get; }

    ValueTask<EqpCommandResult> SetFlowAsync(FlowRate target, CancellationToken cancellationToken);
}

/// <summary>
/// EnforceSafety is synchronous and returns no result, unlike the async power commands beside it.
/// </summary>
public interface IHeaterZone : IEquipmentCapability, IPart
{
    HeaterZoneState State { get; }
    double CommandedPercent { get; }

    ValueTask<EqpCommandResult> SetPowerAsync(double totalPercent, CancellationToken cancellationToken);
    ValueTask<EqpCommandResult> DisableAsync(CancellationToken cancellationToken);
    void EnforceSafety();
}

/// <summary>
/// Requested and actual flow are separate properties, so the commanded and measured values can
/// differ. Valve state is reported apart from flow.
/// </summary>
public interface IMassFlowCtrl : IEquipmentCapability, IPart
{
    string Key { get; }
    string DisplayName { get; }
    FlowRate MaximumFlow { get; }
    FlowRate RequestedFlow { get; }
    FlowRate ActualFlow { get; }
    bool IsValveOpen { get; }

    ValueTask<EqpCommandResult> SetFlowAsync(FlowRate target, CancellationToken cancellationToken);
    ValueTask<EqpCommandResult> CloseAsync(CancellationToken cancellationToken);
}

/// <summary>
/// Adds an analog flow-setpoint output and a digital valve output to the mass flow controller.
/// </summary>
public interface IMassFlowCtrlIo : IMassFlowCtrl, IEquipmentCapability, IPart
{
    IAnalogOutput FlowSetpoint { get; }
    IDigitalOutput Valve { get; }
}

/// <summary>
/// Groups mass flow controller channels. CloseAllAsync is the only command on the group itself.
/// </summary>
public interface IMfc : IEquipmentCapability, IPart
{
    IReadOnlyList<IMassFlowCtrl> Channels { get; }

    [Action("关闭全部通道")]
    ValueTask<EqpCommandResult> CloseAllAsync(CancellationToken cancellationToken);
}

/// <summary>
/// Requested, actual and reflected power are three separate readings.
/// </summary>
public interface IPlasmaPowerSupply : IEquipmentCapability, IPart
{
    PowerSupplyKey Key { get; }
    PlasmaPowerSupplyKind Kind { get; }
    string DisplayName { get; }
    Power MaximumPower { get; }
    PlasmaPowerSupplyState State { get; }
    Power RequestedPower { get; }
    Power ActualPower { get; }
    Power ReflectedPower { get; }

    ValueTask<EqpCommandResult> SetPowerAsync(Power target, CancellationToken cancellationToken);
    ValueTask<EqpCommandResult> EnableAsync(CancellationToken cancellationToken);
    ValueTask<EqpCommandResult> DisableAsync(CancellationToken cancellationToken);
}

public interface IPlasmaPowerSupplyIo : IPlasmaPowerSupply, IEquipmentCapability, IPart
{
    IDigitalOutput Enable { get; }
    IAnalogOutput PowerSet { get; }
}

/// <summary>
/// AcceptedMode and PositionPercent are nullable, so either can be absent. There are three separate
/// setters: one for the mode, one for a position target and one for a pressure target.
/// </summary>
public interface IPressureCtrl : IEquipmentCapability, IPart
{
    string Key { get; }
    string DisplayName { get; }
    PressureCtrlMode? AcceptedMode { get; }
    double? PositionPercent { get; }
    Pressure PressureSetpoint { get; }

    ValueTask<EqpCommandResult> SetModeAsync(PressureCtrlMode mode, CancellationToken cancellationToken);
    ValueTask<EqpCommandResult> SetPositionAsync(double percent, CancellationToken cancellationToken);
    ValueTask<EqpCommandResult> SetPressureAsync(Pressure target, CancellationToken cancellationToken);
}

public interface IProcessValve : IEquipmentCapability, IPart
{
    string Key { get; }
    string DisplayName { get; }
    ProcessValveState State { get; }
    bool IsOpen { get; }

    [Action("开阀")]
    ValueTask<EqpCommandResult> OpenAsync(CancellationToken cancellationToken);

    [Action("关阀")]
    ValueTask<EqpCommandResult> CloseAsync(CancellationToken cancellationToken);
}

public interface IProcessValveIo : IProcessValve, IEquipmentCapability, IPart
{
    IDigitalOutput Open { get; }
}

public interface ISignalTower : IEquipmentCapability, IPart
{
    Task<EqpCommandResult> TakeOverAsync(string behaviorId, CancellationToken cancellationToken = default);
    Task<EqpCommandResult> ReleaseAsync(CancellationToken cancellationToken = default);
}

/// <summary>
/// Not a part or capability. It exposes ringing, muted and can-mute flags, a change event and a
/// synchronous Mute that returns a bool.
/// </summary>
public interface ISignalTowerBuzzer
{
    bool IsRinging { get; }
    bool IsMuted { get; }
    bool CanMute { get; }

    /// <summary>
    /// Writing System.Action in full ties the event to the parameterless delegate, whatever Action
    /// resolves to through the imported namespaces.
    /// </summary>
    event System.Action StateChanged;
    bool Mute();
}

/// <summary>
/// Pump, gauge and pressure controller are nullable, so a chamber can lack any of them. Valves, gas
/// lines and supplies are lists, which may be empty. LastLeakCheck is nullable, and RecordLeakCheck
/// accepts a new result.
/// </summary>
public interface IVacChamber : IEquipmentCapability, IPart
{
    VacLeakCheckResult? LastLeakCheck { get; }
    void RecordLeakCheck(VacLeakCheckResult result);

    string Key { get; }
    string DisplayName { get; }
    IVacPump? VacuumPump { get; }
    IVacGauge? VacuumGauge { get; }
    IPressureCtrl? PressureController { get; }
    IReadOnlyList<IProcessValve> Valves { get; }
    IReadOnlyList<IMassFlowCtrl> GasLines { get; }
    IReadOnlyList<IPlasmaPowerSupply> PowerSupplies { get; }

    VacChamberSnapshot GetSnapshot();
    IReadOnlyList<string> ChildResources { get; }
}

/// <summary>
/// IsValid is exposed beside Pressure, so a reading can be checked before it is used.
/// </summary>
public interface IVacGauge : IEquipmentCapability, IPart
{
    string Key { get; }
    string DisplayName { get; }
    Pressure Pressure { get; }
    bool IsValid { get; }
}

public interface IVacPump : IEquipmentCapability, IPart
{
    string Key { get; }
    string DisplayName { get; }
    VacPumpState State { get; }
    bool IsRunning { get; }

    [Action("启泵")]
    ValueTask<EqpCommandResult> StartAsync(CancellationToken cancellationToken);

    [Action("停泵")]
    ValueTask<EqpCommandResult> StopAsync(CancellationToken cancellationToken);
}
