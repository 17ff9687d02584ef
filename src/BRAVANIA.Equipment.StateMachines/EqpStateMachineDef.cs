/*
 * Declares the equipment state graph as data: a list of (from, trigger, to) transitions and a map
 * of flow states, each naming one trigger to fire on success and one on failure.
 * EqpStateMachineCfg.Apply reads Transitions to build a machine, and IsFlowState reports whether a
 * state has a flow policy.
 */
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Equipment.StateMachines;

public static class EqpStateMachineDef
{
    public static IReadOnlyList<EqpStateTransitionDef> Transitions => s_transitions;
    public static IReadOnlyDictionary<EquipmentState, EqpStateFlowPolicy> FlowPolicies => s_flowPolicies;

    /// <summary>
    /// Only Running and Resetting have policies, so this is true for exactly those two states.
    /// </summary>
    public static bool IsFlowState(EquipmentState state) => s_flowPolicies.ContainsKey(state);

    /// <summary>
    /// Aborted leaves only through Reset; Resetting then reaches Idle on ResetSuccess and returns
    /// to Aborted on ResetFail, Stop, Fault or EmergencyStop. Example path: Running, Pause, Paused,
    /// Stop, Idle.
    /// </summary>
    private static readonly IReadOnlyList<EqpStateTransitionDef> s_transitions =
    [
        new(EquipmentState.Idle, EqpStateMachineCfg.Triggers.Start, EquipmentState.Running),
        new(EquipmentState.Idle, EqpStateMachineCfg.Triggers.Fault, EquipmentState.Aborted),
        new(EquipmentState.Idle, EqpStateMachineCfg.Triggers.EmergencyStop, EquipmentState.Aborted),

        new(EquipmentState.Running, EqpStateMachineCfg.Triggers.Complete, EquipmentState.Idle),
        new(EquipmentState.Running, EqpStateMachineCfg.Triggers.Pause, EquipmentState.Paused),
        new(EquipmentState.Running, EqpStateMachineCfg.Triggers.Fault, EquipmentState.Aborted),
        new(EquipmentState.Running, EqpStateMachineCfg.Triggers.EmergencyStop, EquipmentState.Aborted),
        new(EquipmentState.Running, EqpStateMachineCfg.Triggers.Stop, EquipmentState.Idle),

        new(EquipmentState.Paused, EqpStateMachineCfg.Triggers.Resume, EquipmentState.Running),
        new(EquipmentState.Paused, EqpStateMachineCfg.Triggers.Fault, EquipmentState.Aborted),
        new(EquipmentState.Paused, EqpStateMachineCfg.Triggers.EmergencyStop, EquipmentState.Aborted),
        new(EquipmentState.Paused, EqpStateMachineCfg.Triggers.Stop, EquipmentState.Idle),

        new(EquipmentState.Aborted, EqpStateMachineCfg.Triggers.Reset, EquipmentState.Resetting),

        new(EquipmentState.Resetting, EqpStateMachineCfg.Triggers.ResetSuccess, EquipmentState.Idle),
        new(EquipmentState.Resetting, EqpStateMachineCfg.Triggers.ResetFail, EquipmentState.Aborted),
        new(EquipmentState.Resetting, EqpStateMachineCfg.Triggers.Stop, EquipmentState.Aborted),
        new(EquipmentState.Resetting, EqpStateMachineCfg.Triggers.Fault, EquipmentState.Aborted),
        new(EquipmentState.Resetting, EqpStateMachineCfg.Triggers.EmergencyStop, EquipmentState.Aborted),
    ];

    /// <summary>
    /// Each policy trigger matches a transition in the list above: Running goes to Idle on Complete
    /// and to Aborted on Fault, and Resetting goes to Idle on ResetSuccess and to Aborted on
    /// ResetFail.
    /// </summary>
    private static readonly IReadOnlyDictionary<EquipmentState, EqpStateFlowPolicy> s_flowPolicies = new Dictionary<EquipmentState, EqpStateFlowPolicy>
    {
        [EquipmentState.Resetting] = new(EquipmentState.Resetting, EqpStateMachineCfg.Triggers.ResetSuccess, EqpStateMachineCfg.Triggers.ResetFail),
        [EquipmentState.Running] = new(EquipmentState.Running, EqpStateMachineCfg.Triggers.Complete, EqpStateMachineCfg.Triggers.Fault)
    };
}

/// <summary>
/// Trigger is a string so it can be passed straight to
/// StateMachine&lt;EquipmentState&gt;.Configure.
/// </summary>
public sealed record EqpStateTransitionDef(EquipmentState From, string Trigger, EquipmentState To);

/// <summary>
/// State repeats the dictionary key the policy is stored under.
/// </summary>
public sealed record EqpStateFlowPolicy(EquipmentState State, string SuccessTrigger, string FailureTrigger);
