/*
 * Immutable records hold a point-in-time view of a vacuum chamber, with the chamber record nesting
 * its pump, valve, pressure-control, gas-line and power-supply records.
 */
namespace BRAVANIA.Equipment.Capabilities;

/// <summary>
/// IsPressureValid is carried beside ChamberPressure, so a reader should check it before using the
/// pressure value.
/// </summary>
public sealed record VacChamberSnapshot(
    VacChamberState State,
    Pressure ChamberPressure,
    bool IsPressureValid,
    VacPumpSnapshot Pump,
    IReadOnlyList<VacValveSnapshot> Valves,
    VacPressureControlSnapshot PressureControl,
    IReadOnlyList<VacGasLineSnapshot> GasLines,
    IReadOnlyList<VacPowerSupplySnapshot> PowerSupplies);

public sealed record VacPumpSnapshot(
    string Key,
    string DisplayName,
    VacPumpState State,
    bool IsRunning);

public sealed record VacValveSnapshot(
    string Key,
    string DisplayName,
    ProcessValveState State,
    bool IsOpen);

/// <summary>
/// AcceptedMode and PositionPercent are nullable, so either can be absent while a setpoint is still
/// reported.
/// </summary>
public sealed record VacPressureControlSnapshot(
    string Key,
    string DisplayName,
    PressureCtrlMode? AcceptedMode,
    double? PositionPercent,
    Pressure PressureSetpoint);

/// <summary>
/// ValveKey names this line's valve by key, and requested and actual flow are stored separately so
/// they can differ.
/// </summary>
public sealed record VacGasLineSnapshot(
    string Key,
    string DisplayName,
    FlowRate RequestedFlow,
    FlowRate ActualFlow,
    bool IsValveOpen,
    string ValveKey);
