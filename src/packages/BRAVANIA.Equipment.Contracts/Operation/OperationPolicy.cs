/*
 * Enumerates command sources, control modes and the operation commands that the gate checks.
 */
namespace BRAVANIA.Equipment.Operation;

public enum CommandSource
{
    Hmi,
    RemoteApi,
    SecsGem,
    Script,
    System,
    HardwareInput,
    WebApi,
    GrpcApi
}

public enum ControlMode
{
    Local,
    Remote,
    Locked
}

public enum OperationCommand
{
    StartProduction,
    PauseProduction,
    ResumeProduction,
    StopProduction,
    /// <summary>
    /// The explicit 5 skips 4, since StopProduction is 3. Each later member counts on from here, so
    /// EmergencyStop is 6 and RunFlowAt is 23.
    /// </summary>
    ResetProduction = 5,
    EmergencyStop,
    JogAxis,
    HomeAxis,
    ToggleOutput,
    RunFlowDebug,
    EditFlow,
    EditRecipe,
    ActivateRecipe,
    EditEquipmentCfg,
    SwitchOperationMode,
    TakeControlAuthority,
    ReleaseControlAuthority,
    RunAlarmHandling,
    RunSoftwareShutdown,
    RunSoftwareStartup,
    ApplyFlowProject,
    RunStationAction,
    RunFlowAt
}
