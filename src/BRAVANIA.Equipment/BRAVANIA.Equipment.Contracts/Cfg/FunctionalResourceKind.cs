/*
 * Lists the kinds of functional resource, such as gauges, valves and pumps.
 */
namespace BRAVANIA.Equipment.Cfg;

public enum FunctionalResourceKind
{
    /// <summary>
    /// This member is implicitly zero, so an unset or default value reads as SignalTower.
    /// </summary>
    SignalTower,
    VacGauge,
    FlowMeter,
    MassFlowController,
    PlasmaPowerSupply,
    Heater,
    Valve,
    Camera,
    Robot,
    Cylinder,
    VacPump,
    PressureCtrl,
    VacChamber,
}
