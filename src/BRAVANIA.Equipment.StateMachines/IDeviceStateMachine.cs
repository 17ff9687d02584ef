/*
 * Non-generic view of a device state machine, exposing its identity, boxed current state and
 * change event.
 */
namespace BRAVANIA.Equipment.StateMachines;

public interface IDeviceStateMachine
{
    string MachineId { get; }
    string Domain { get; }
    string DisplayName { get; }
    object CurrentState { get; }

    event EventHandler<MachineStateChangedArgs>? Changed;
}
