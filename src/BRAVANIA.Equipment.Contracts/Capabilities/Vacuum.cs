using System;
using System.Collections.Generic;

namespace BRAVANIA.Equipment.Capabilities;

/// <summary>진공 펌프다운 세부 지정</summary>
public sealed record VacPumpDownSpec(
    Pressure TargetPressure,
    TimeSpan Timeout,
    TimeSpan SettleTime,
    Pressure? SlowPumpThreshold = null,
    double? SlowPumpPositionPercent = null,
    double? FastPumpPositionPercent = null);

/// <summary>진공 벤트 세부 지정</summary>
public sealed record VacVentSpec(
    Pressure TargetPressure,
    TimeSpan Timeout,
    TimeSpan SettleTime,
    FlowRate? BreakGasFlow = null);

/// <summary>펌프다운·벤트 반복 사이클</summary>
public sealed record VacCyclePurgeSpec(
    int CycleCount,
    VacPumpDownSpec PumpDown,
    VacVentSpec Vent);

/// <summary>리크체크 span 지정</summary>
public sealed record VacLeakCheckSpec(
    VacLeakCheckScope Scope,
    TimeSpan PumpTime,
    TimeSpan HoldTime,
    Pressure? BasePressure = null,
    IReadOnlyList<string>? GaslineKeys = null);

/// <summary>리크체크 결과</summary>
public sealed record VacLeakCheckResult(
    bool Passed,
    Pressure BeginPressure,
    Pressure EndPressure,
    double RiseRatePaPerMin,
    TimeSpan Elapsed,
    string Message);

/// <summary>가스 유입 target (키 + 유량)</summary>
public sealed record VacGasFlowTarget(string Key, FlowRate Flow);
