/*
 * Untyped payload raised by DeviceStateMachine.Fire, carrying the machine id, domain, old and new
 * states, and trigger text.
 */
namespace BRAVANIA.Equipment.StateMachines;

public sealed class MachineStateChangedArgs : EventArgs
{
    public MachineStateChangedArgs(string machineId, string domain, object oldState, object newState, string trigger)
    {
        MachineId = machineId;
        Domain = domain;
        OldState = oldState;
        NewState = newState;
        Trigger = trigger;
    }

    public string MachineId { get; }
    public string Domain { get; }
    /// <summary>
    /// Both states are boxed enum values; cast them back to the machine's state type before
    /// comparing.
    /// </summary>
    public object OldState { get; }
    public object NewState { get; }
    public string Trigger { get; }
}
