namespace BRAVANIA.Equipment.Actions;

/// <summary>抽真空动作显式参数。</summary>
public sealed record EvacuateArgs(
    double TargetPressurePa = 0.0,
    int TimeoutSec = 60,
    double SettleSec = 0.0);

/// <summary>破真空动作显式参数。</summary>
public sealed record VentArgs(
    double TargetPressurePa = 80000.0,
    int TimeoutSec = 30,
    double SettleSec = 0.0);

/// <summary>抽破真空清洗循环动作显式参数。</summary>
public sealed record PurgeArgs(
    int CycleCount,
    double TargetPressurePa,
    int TimeoutSec,
    double SettleSec);
