/*
 * Copies the shared transition list from EqpStateMachineDef into a string-triggered StateMachine
 * of EquipmentState, and defines the trigger names those transitions use.
 */
namespace BRAVANIA.Equipment.StateMachines;

public static class EqpStateMachineCfg
{
    public static void Apply(StateMachine<BRAVANIA.Equipment.States.EquipmentState> machine)
    {
        foreach (var (from, trigger, to) in EqpStateMachineDef.Transitions)
        {
            // Configure throws on an empty trigger and replaces any existing entry for the same
            // (from, trigger), so calling Apply twice yields the same table.
            machine.Configure(from, trigger, to);
        }
    }

    public static class Triggers
    {
        public const string Stop = "Stop";
        public const string Start = "Start";
        public const string Complete = "Complete";
        public const string Pause = "Pause";
        public const string Resume = "Resume";
        public const string Fault = "Fault";
        public const string EmergencyStop = "EmergencyStop";
        public const string Reset = "Reset";
        public const string ResetSuccess = "ResetSuccess";
        public const string ResetFail = "ResetFail";
    }
}
