/*
 * Shared component type names as string constants, so plugin code can refer to types without
 * repeating literals. Only the string value counts when types are compared, and some field names
 * are shorter than the text they hold.
 */
namespace BRAVANIA.Plugin.SDK.Hardware;

public static class EqpComponentTypes
{
    public const string IoGroup = "IoGroup";
    public const string MotionAxisGroup = "MotionAxisGroup";
    public const string CommGroup = "CommGroup";
    /// <summary>
    /// The field name is abbreviated, but the stored text is "VacuumGroup", and literal comparisons
    /// need that full spelling.
    /// </summary>
    public const string VacGroup = "VacuumGroup";
    public const string SignalTowerGroup = "SignalTowerGroup";
    public const string OperationPanelGroup = "OperationPanelGroup";
    /// <summary>
    /// The stored text is spelled out in full as "AnalogVacuumGauge", unlike the field name.
    /// </summary>
    public const string AnalogVacGauge = "AnalogVacuumGauge";
    public const string AnalogFlowMeter = "AnalogFlowMeter";
    public const string MassFlowController = "MassFlowController";
    public const string SingleSolenoidCylinder = "SingleSolenoidCylinder";
    public const string DoubleSolenoidCylinder = "DoubleSolenoidCylinder";
    public const string PlasmaPowerGroup = "PlasmaPowerGroup";
    public const string SingleSolenoidValve = "SingleSolenoidValve";
    public const string DoubleSolenoidValve = "DoubleSolenoidValve";
    public const string VacPump = "VacPump";
    public const string PressureCtrl = "PressureCtrl";
    public const string VacChamber = "VacChamber";
}
