/*
 * These tests cover the generic StateMachine<EquipmentState> as configured by
 * EqpStateMachineCfg.Apply. They also cover DeviceStateMachine, whose subclasses declare
 * transitions in Configure and can add a Guard and exit, enter and reject hooks. Fire looks up the
 * declared transition and consults the guard; on success it runs the exit hook, then the enter
 * hook, and raises Changed. Fire returns false for undeclared triggers and for transitions the
 * guard blocks. StateMachineLint analyzes a transition table against an initial state, fault
 * states and a further list of states, and returns rule findings.
 */
using BRAVANIA.Equipment.Diagnostics;
using BRAVANIA.Equipment.Exceptions;
using BRAVANIA.Equipment.StateMachines;
using BRAVANIA.Equipment.States;
using Xunit;
using T = BRAVANIA.Equipment.StateMachines.EqpStateMachineCfg.Triggers;

namespace BRAVANIA.Equipment.Tests;

public enum DoorState { Closed, Open, Locked }

public enum DoorTrigger { Open, Close, Lock, Unlock }

/// <summary>A device state machine declared by a caller: locking needs <see cref="LockAllowed"/>.</summary>
internal sealed class DoorMachine() : DeviceStateMachine<DoorState, DoorTrigger>("door-1", "chamber", "", DoorState.Closed)
{
    /// <summary>
    /// Guard reads this flag only for the Lock trigger.
    /// </summary>
    public bool LockAllowed { get; set; } = true;
    /// <summary>
    /// Log records the order in which the hooks run.
    /// </summary>
    public List<string> Log { get; } = [];

    protected override void Configure(ITransitionBuilder<DoorState, DoorTrigger> transitions) => transitions
        .Allow(DoorState.Closed, DoorTrigger.Open, DoorState.Open)
        .Allow(DoorState.Open, DoorTrigger.Close, DoorState.Closed)
        .Allow(DoorState.Closed, DoorTrigger.Lock, DoorState.Locked)
        .Allow(DoorState.Locked, DoorTrigger.Unlock, DoorState.Closed);

    protected override bool Guard(DoorTrigger trigger, DoorState from, DoorState to) => trigger != DoorTrigger.Lock || LockAllowed;
    protected override void OnExit(DoorState state) => Log.Add($"exit {state}");
    protected override void OnEnter(DoorState state, DoorTrigger via) => Log.Add($"enter {state} via {via}");
    /// <summary>
    /// The rejected test shows this hook runs for an undeclared trigger but not when the guard
    /// blocks a declared one.
    /// </summary>
    protected override void OnRejected(DoorTrigger trigger, DoorState current) => Log.Add($"reject {trigger} in {current}");
}

public sealed class StateMachineTests
{
    private static StateMachine<EquipmentState> Equipment()
    {
        var machine = new StateMachine<EquipmentState>(EquipmentState.Idle);
        EqpStateMachineCfg.Apply(machine);
        return machine;
    }

    [Fact]
    public void Equipment_machine_follows_the_production_path()
    {
        var machine = Equipment();
        var changes = new List<string>();
        machine.StateChanged += (_, e) => changes.Add($"{e.OldState}-{e.Trigger}->{e.NewState}");

        // The sequence visits every state on the production path and ends back in Idle.
        foreach (var trigger in new[] { T.Start, T.Pause, T.Resume, T.Fault, T.Reset, T.ResetSuccess, T.Start, T.Complete })
            machine.Fire(trigger);

        Assert.Equal(EquipmentState.Idle, machine.CurrentState);
        Assert.Equal(
            ["Idle-Start->Running", "Running-Pause->Paused", "Paused-Resume->Running", "Running-Fault->Aborted",
             "Aborted-Reset->Resetting", "Resetting-ResetSuccess->Idle", "Idle-Start->Running", "Running-Complete->Idle"],
            changes);
    }

    [Fact]
    public void An_illegal_trigger_throws_and_leaves_the_state()
    {
        var machine = Equipment();
        var fired = false;
        machine.StateChanged += (_, _) => fired = true;

        // Pause is not allowed from Idle. The exception reports the state and trigger as text, and
        // the state and event are left untouched.
        var ex = Assert.Throws<InvalidStateTransitionException>(() => machine.Fire(T.Pause));

        Assert.Equal(("Idle", "Pause"), (ex.CurrentState, ex.Trigger));
        Assert.Equal(EquipmentState.Idle, machine.CurrentState);
        Assert.False(fired);
        // An empty trigger name is rejected when the transition is configured.
        Assert.Throws<ArgumentException>(() => machine.Configure(EquipmentState.Idle, "", EquipmentState.Running));
    }

    [Fact]
    public void CanTransition_and_flow_states_follow_the_definition()
    {
        var machine = Equipment();

        Assert.True(machine.CanTransition(EquipmentState.Aborted));
        Assert.False(machine.CanTransition(EquipmentState.Paused));
        // Running and Resetting are the only flow states.
        Assert.Equal([EquipmentState.Running, EquipmentState.Resetting], Enum.GetValues<EquipmentState>().Where(EqpStateMachineDef.IsFlowState));
        // FlowPolicies gives each flow state the trigger to fire when it fails; for Resetting that
        // is ResetFail.
        Assert.Equal(T.ResetFail, EqpStateMachineDef.FlowPolicies[EquipmentState.Resetting].FailureTrigger);
    }

    [Fact]
    public void Device_machine_fires_declared_transitions_and_reports_changes()
    {
        var door = new DoorMachine();
        MachineStateChangedArgs? change = null;
        door.Changed += (_, e) => change = e;

        Assert.True(door.Fire(DoorTrigger.Open));

        Assert.Equal(DoorState.Open, door.Current);
        Assert.Equal(("door-1", "chamber", DoorState.Closed, DoorState.Open, "Open"),
            (change!.MachineId, change.Domain, change.OldState, change.NewState, change.Trigger));
        // The exit hook for the old state runs before the enter hook for the new one.
        Assert.Equal(["exit Closed", "enter Open via Open"], door.Log);
        // The display name passed in was empty, so DisplayName falls back to the id.
        Assert.Equal("door-1", door.DisplayName);
        Assert.Equal(4, door.Transitions.Count);
    }

    [Fact]
    public void Device_machine_rejects_undeclared_triggers_and_guarded_transitions()
    {
        var door = new DoorMachine { LockAllowed = false };
        var changes = 0;
        door.Changed += (_, _) => changes++;

        Assert.False(door.Fire(DoorTrigger.Close));
        // Lock is declared from Closed, but the guard blocks it. Fire returns false and no
        // rejection entry is logged.
        Assert.False(door.Fire(DoorTrigger.Lock));

        Assert.Equal(DoorState.Closed, door.CurrentState);
        Assert.Equal(["reject Close in Closed"], door.Log);
        Assert.Equal(0, changes);
    }

    [Fact]
    public void SyncState_sets_the_state_without_a_change_event()
    {
        var door = new DoorMachine();
        var changes = 0;
        door.Changed += (_, _) => changes++;

        // SyncState moves straight to Locked without raising Changed. The later Unlock raises
        // exactly one event, which shows the state really changed.
        door.SyncState(DoorState.Locked);

        Assert.Equal(DoorState.Locked, door.Current);
        Assert.True(door.Fire(DoorTrigger.Unlock));
        Assert.Equal(1, changes);
    }

    [Theory]
    [InlineData("", "chamber")]
    [InlineData("id", " ")]
    public void Device_machine_needs_an_id_and_a_domain(string id, string domain)
    {
        // An empty id or a whitespace domain makes the constructor throw.
        Assert.Throws<ArgumentException>(() => new NamedMachine(id, domain));
    }

    private sealed class NamedMachine(string id, string domain) : DeviceStateMachine<DoorState, DoorTrigger>(id, domain, "n", DoorState.Closed)
    {
        protected override void Configure(ITransitionBuilder<DoorState, DoorTrigger> transitions) { }
    }
}

public sealed class StateMachineLintTests
{
    /// <summary>
    /// Builds a transition table keyed by state and trigger, the shape Analyze takes.
    /// </summary>
    private static Dictionary<(DoorState, DoorTrigger), DoorState> Table(params (DoorState From, DoorTrigger Trigger, DoorState To)[] rows) =>
        rows.ToDictionary(row => (row.From, row.Trigger), row => row.To);

    [Fact]
    public void The_door_machine_is_clean_when_closed_is_terminal_and_locked_the_fault()
    {
        // The third argument lists the fault states and the fourth lists Closed, which the test
        // name calls terminal; with the door's transitions this yields no findings.
        var findings = StateMachineLint<DoorState, DoorTrigger>.Analyze(
            new DoorMachine().Transitions, DoorState.Closed, [DoorState.Locked], [DoorState.Closed]);

        Assert.Empty(findings);
    }

    [Fact]
    public void Each_rule_reports_its_finding()
    {
        var table = Table(
            (DoorState.Closed, DoorTrigger.Open, DoorState.Open),
            (DoorState.Open, DoorTrigger.Close, DoorState.Open));

        // Findings come out ordered by rule id, and the second word of each message names a state.
        // Locked draws rules 01 and 02, Closed and Open each draw rule 03, and Open alone draws
        // the warning-level rule 04.
        var findings = StateMachineLint<DoorState, DoorTrigger>.Analyze(table, DoorState.Closed, [DoorState.Locked], []);

        Assert.Equal(
            [("SM-LINT-01", StateMachineLintSeverity.Error, "Locked"), ("SM-LINT-02", StateMachineLintSeverity.Error, "Locked"),
             ("SM-LINT-03", StateMachineLintSeverity.Error, "Closed"), ("SM-LINT-03", StateMachineLintSeverity.Error, "Open"),
             ("SM-LINT-04", StateMachineLintSeverity.Warning, "Open")],
            findings.Select(f => (f.RuleId, f.Severity, f.Message.Split(' ')[1])));
    }

    [Fact]
    public void Without_fault_states_fault_completeness_is_one_finding()
    {
        var findings = StateMachineLint<DoorState, DoorTrigger>.Analyze(
            new DoorMachine().Transitions, DoorState.Closed, [], [DoorState.Closed]);

        // An empty fault-state list gives a single FaultUnreachableRule finding rather than one
        // finding per state.
        Assert.Equal(StateMachineLint<DoorState, DoorTrigger>.FaultUnreachableRule, Assert.Single(findings).RuleId);
    }
}
