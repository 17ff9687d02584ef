/*
 * Carries leak-check timings and a target pressure, with units given by the name suffixes.
 */
namespace BRAVANIA.Equipment.Actions;

public sealed record LeakCheckArgs(
    double EvacuateSec,
    double HoldSec,
    double TargetPressurePa);
