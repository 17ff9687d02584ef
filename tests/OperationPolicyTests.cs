/*
 * Checks DefaultOperationPolicyService, which decides whether a command from a source may run in a
 * machine state and names the reason. Also checks the helpers around it: OperationPolicyGate, the
 * operator command mapping and EquipmentActionGate. Emergency stop and the system's shutdown and
 * startup skip most checks. Other commands face equipment state, the locked, safety, motion and
 * alarm guards, operation mode and control authority. The State helper's defaults allow
 * StartProduction from the HMI, so each test changes only the fields it is testing.
 */
using BRAVANIA.Equipment.Abstractions;
using BRAVANIA.Equipment.Operation;
using BRAVANIA.Equipment.States;
using BRAVANIA.Plugin.SDK;
using Xunit;
using Code = BRAVANIA.Equipment.Operation.OperationDecisionReasonCode;

namespace BRAVANIA.Equipment.Tests;

public sealed class OperationPolicyTests
{
    private static MachineRuntimeState State(
        EquipmentState equipment = EquipmentState.Idle,
        OperationMode mode = OperationMode.Production,
        ControlMode control = ControlMode.Local,
        bool safety = false,
        bool alarm = false,
        bool motionReady = true) =>
        new(equipment, mode, new CtrlAuthoritySnapshot(control), safety, alarm, motionReady);

    /// <summary>
    /// Evaluate takes the state as an argument, so this shared policy works with an empty
    /// blackboard that CanExecute could not use.
    /// </summary>
    private static readonly DefaultOperationPolicyService Policy = new(new FakeBlackboard());

    private static Code Evaluate(OperationCommand command, CommandSource source, MachineRuntimeState state)
    {
        var decision = Policy.Evaluate(command, source, state);
        // Only Allowed and EmergencyBypass may mark a decision as allowed; every evaluation in
        // this class checks that pairing.
        Assert.Equal(decision.ReasonCode is Code.Allowed or Code.EmergencyBypass, decision.Allowed);
        return decision.ReasonCode;
    }

    [Fact]
    public void CanExecute_reads_the_machine_state_from_the_blackboard()
    {
        // CanExecute takes the state from the blackboard snapshot; with no state there, it throws
        // InvalidOperationException.
        var idle = new DefaultOperationPolicyService(new FakeBlackboard(State()));
        var running = new DefaultOperationPolicyService(new FakeBlackboard(State(EquipmentState.Running)));

        Assert.True(idle.CanExecute(OperationCommand.StartProduction, CommandSource.Hmi).Allowed);
        // A Running machine denies StartProduction by equipment state.
        Assert.Equal(Code.DeniedByEquipmentState, running.CanExecute(OperationCommand.StartProduction, CommandSource.Hmi).ReasonCode);
        Assert.Throws<InvalidOperationException>(
            () => new DefaultOperationPolicyService(new FakeBlackboard()).CanExecute(OperationCommand.StartProduction, CommandSource.Hmi));
    }

    [Fact]
    public void EnsureCanExecute_throws_the_denial_with_command_and_decision()
    {
        var policy = new DefaultOperationPolicyService(new FakeBlackboard(State(control: ControlMode.Locked)));

        // Emergency stop passes even when control is locked. StartProduction raises a denial that
        // carries the command, the decision and the decision's message.
        policy.EnsureCanExecute(OperationCommand.EmergencyStop, CommandSource.Hmi);
        var ex = Assert.Throws<OperationPolicyDeniedException>(
            () => policy.EnsureCanExecute(OperationCommand.StartProduction, CommandSource.Hmi));

        Assert.Equal(OperationCommand.StartProduction, ex.Command);
        Assert.Equal(Code.DeniedByLockedControl, ex.Decision.ReasonCode);
        Assert.Contains(ex.Decision.Message, ex.Message);
    }

    [Fact]
    public void Emergency_stop_bypasses_every_guard()
    {
        // Running, Archive mode, locked control, a safety violation, an alarm and motion not
        // ready, all at once, still yield EmergencyBypass.
        var worst = State(EquipmentState.Running, OperationMode.Archive, ControlMode.Locked, safety: true, alarm: true, motionReady: false);

        Assert.Equal(Code.EmergencyBypass, Evaluate(OperationCommand.EmergencyStop, CommandSource.RemoteApi, worst));
    }

    [Theory]
    [InlineData(OperationCommand.RunSoftwareShutdown, CommandSource.Hmi, false, Code.DeniedByControlAuthority)]
    [InlineData(OperationCommand.RunSoftwareShutdown, CommandSource.System, true, Code.DeniedBySafetyViolation)]
    [InlineData(OperationCommand.RunSoftwareShutdown, CommandSource.System, false, Code.Allowed)]
    [InlineData(OperationCommand.RunSoftwareStartup, CommandSource.WebApi, false, Code.DeniedByControlAuthority)]
    [InlineData(OperationCommand.RunSoftwareStartup, CommandSource.System, true, Code.DeniedBySafetyViolation)]
    [InlineData(OperationCommand.RunSoftwareStartup, CommandSource.System, false, Code.Allowed)]
    public void Shutdown_and_startup_only_come_from_the_system_and_ignore_lock_mode_and_state(
        OperationCommand command, CommandSource source, bool safety, Code expected)
    {
        // Even this worst state matters only through its safety flag. From System, the two
        // commands are allowed unless safety is violated; any other source is denied by control
        // authority.
        var state = State(EquipmentState.Running, OperationMode.Archive, ControlMode.Locked, safety, alarm: true, motionReady: false);

        Assert.Equal(expected, Evaluate(command, source, state));
    }

    [Fact]
    public void Guards_apply_in_order_locked_safety_motion_alarm()
    {
        // Each row sets two guards to show which one wins: locked beats safety, safety beats
        // motion not ready, and motion beats alarm. An alarm alone blocks production.
        Assert.Equal(Code.DeniedByLockedControl,
            Evaluate(OperationCommand.EditRecipe, CommandSource.Hmi, State(control: ControlMode.Locked, safety: true)));
        Assert.Equal(Code.DeniedBySafetyViolation,
            Evaluate(OperationCommand.StartProduction, CommandSource.Hmi, State(safety: true, motionReady: false)));
        // JogAxis runs in Maintenance because Production mode denies it, which would hide the
        // guard.
        Assert.Equal(Code.DeniedByInfrastructure,
            Evaluate(OperationCommand.JogAxis, CommandSource.Hmi, State(mode: OperationMode.Maintenance, motionReady: false, alarm: true)));
        Assert.Equal(Code.DeniedByBlockingAlarm,
            Evaluate(OperationCommand.StartProduction, CommandSource.Hmi, State(alarm: true)));
    }

    [Fact]
    public void Guards_let_their_exceptions_and_non_machine_commands_through()
    {
        // Reset passes a safety violation; alarm handling passes a blocking alarm.
        Assert.Equal(Code.Allowed, Evaluate(OperationCommand.ResetProduction, CommandSource.Hmi, State(EquipmentState.Aborted, safety: true)));
        Assert.Equal(Code.Allowed, Evaluate(OperationCommand.RunAlarmHandling, CommandSource.Hmi, State(alarm: true)));
        // Editing is no machine action: safety, motion and alarm guards do not apply.
        Assert.Equal(Code.Allowed, Evaluate(OperationCommand.EditFlow, CommandSource.Hmi, State(safety: true, alarm: true, motionReady: false)));
    }

    [Theory]
    [InlineData(OperationCommand.StartProduction, EquipmentState.Paused)]
    [InlineData(OperationCommand.PauseProduction, EquipmentState.Idle)]
    [InlineData(OperationCommand.ResumeProduction, EquipmentState.Running)]
    [InlineData(OperationCommand.ResetProduction, EquipmentState.Running)]
    [InlineData(OperationCommand.ResetProduction, EquipmentState.Resetting)]
    [InlineData(OperationCommand.RunAlarmHandling, EquipmentState.Running)]
    [InlineData(OperationCommand.ToggleOutput, EquipmentState.Running)]
    public void Commands_are_denied_in_equipment_states_that_do_not_allow_them(OperationCommand command, EquipmentState equipment)
    {
        // Maintenance mode would deny StartProduction by mode, as a later test shows, yet here the
        // state reason wins, so the state check comes before the mode check. Rows: start not from
        // Paused, pause not from Idle, resume not from Running, reset not from Running or
        // Resetting, and alarm handling and output toggling not while Running.
        Assert.Equal(Code.DeniedByEquipmentState,
            Evaluate(command, CommandSource.Hmi, State(equipment, OperationMode.Maintenance)));
    }

    [Theory]
    [InlineData(ControlMode.Local, CommandSource.Hmi, Code.Allowed)]
    [InlineData(ControlMode.Local, CommandSource.HardwareInput, Code.Allowed)]
    [InlineData(ControlMode.Local, CommandSource.WebApi, Code.DeniedByControlAuthority)]
    [InlineData(ControlMode.Remote, CommandSource.GrpcApi, Code.Allowed)]
    [InlineData(ControlMode.Remote, CommandSource.System, Code.Allowed)]
    [InlineData(ControlMode.Remote, CommandSource.Hmi, Code.DeniedByControlAuthority)]
    public void Production_mode_gives_production_commands_to_the_source_holding_control(ControlMode control, CommandSource source, Code expected)
    {
        // In these rows, Local control belongs to the HMI and hardware inputs, and Remote control
        // to the gRPC API and the system; other sources are denied.
        Assert.Equal(expected, Evaluate(OperationCommand.StartProduction, source, State(control: control)));
    }

    [Fact]
    public void Production_mode_allows_editing_and_denies_other_commands()
    {
        // Recipe activation passes from the web API under Remote control, whereas jogging is
        // denied by mode in Production.
        Assert.Equal(Code.Allowed, Evaluate(OperationCommand.ActivateRecipe, CommandSource.WebApi, State(control: ControlMode.Remote)));
        Assert.Equal(Code.DeniedByOperationMode, Evaluate(OperationCommand.JogAxis, CommandSource.Hmi, State()));
    }

    [Theory]
    [InlineData(OperationCommand.RunFlowAt, Code.Allowed, Code.DeniedByOperationMode)]
    [InlineData(OperationCommand.JogAxis, Code.Allowed, Code.Allowed)]
    [InlineData(OperationCommand.RunFlowDebug, Code.Allowed, Code.Allowed)]
    [InlineData(OperationCommand.EditEquipmentCfg, Code.DeniedByOperationMode, Code.Allowed)]
    [InlineData(OperationCommand.ApplyFlowProject, Code.DeniedByOperationMode, Code.Allowed)]
    [InlineData(OperationCommand.StartProduction, Code.DeniedByOperationMode, Code.DeniedByOperationMode)]
    public void Maintenance_and_engineering_modes_allow_their_own_command_sets(OperationCommand command, Code maintenance, Code engineering)
    {
        // Maintenance allows running a flow at a point, jogging and flow debugging, but not config
        // or project edits. Engineering adds those edits and drops RunFlowAt. Neither mode allows
        // StartProduction.
        Assert.Equal(maintenance, Evaluate(command, CommandSource.Hmi, State(mode: OperationMode.Maintenance)));
        Assert.Equal(engineering, Evaluate(command, CommandSource.Hmi, State(mode: OperationMode.Engineering)));
    }

    [Theory]
    [InlineData(OperationMode.Maintenance)]
    [InlineData(OperationMode.Engineering)]
    public void Maintenance_and_engineering_modes_need_local_control(OperationMode mode)
    {
        // Remote control denies even HMI flow editing in these modes.
        Assert.Equal(Code.DeniedByControlAuthority,
            Evaluate(OperationCommand.EditFlow, CommandSource.Hmi, State(mode: mode, control: ControlMode.Remote)));
    }

    [Fact]
    public void Other_operation_modes_deny_everything_but_the_bypasses()
    {
        // Manual mode denies even flow editing, which Production allows.
        Assert.Equal(Code.DeniedByOperationMode, Evaluate(OperationCommand.EditFlow, CommandSource.Hmi, State(mode: OperationMode.Manual)));
    }

    [Fact]
    public void Gate_allows_without_a_policy_passes_a_decision_through_and_denies_when_the_policy_throws()
    {
        var locked = new DefaultOperationPolicyService(new FakeBlackboard(State(control: ControlMode.Locked)));
        var broken = new DefaultOperationPolicyService(new FakeBlackboard());

        // With no policy the gate allows; a real decision passes through unchanged.
        Assert.Equal(Code.Allowed, OperationPolicyGate.Evaluate(null, OperationCommand.StartProduction).ReasonCode);
        Assert.Equal(Code.DeniedByLockedControl, OperationPolicyGate.Evaluate(locked, OperationCommand.StartProduction).ReasonCode);
        // The empty blackboard makes CanExecute throw, and the gate turns that into a denial with
        // DeniedByUnsupportedCommand instead of letting the exception escape.
        var denied = OperationPolicyGate.Evaluate(broken, OperationCommand.StartProduction);
        Assert.False(denied.Allowed);
        Assert.Equal(Code.DeniedByUnsupportedCommand, denied.ReasonCode);
    }

    /// <summary>
    /// Each operator command maps to the production command with the same verb.
    /// </summary>
    [Theory]
    [InlineData(ProductionOperatorCommand.Start, OperationCommand.StartProduction)]
    [InlineData(ProductionOperatorCommand.Pause, OperationCommand.PauseProduction)]
    [InlineData(ProductionOperatorCommand.Resume, OperationCommand.ResumeProduction)]
    [InlineData(ProductionOperatorCommand.Stop, OperationCommand.StopProduction)]
    [InlineData(ProductionOperatorCommand.Reset, OperationCommand.ResetProduction)]
    public void Operator_commands_map_to_production_commands(ProductionOperatorCommand command, OperationCommand expected)
    {
        Assert.Equal(expected, ProductionOperatorCommands.ToOperationCommand(command));
    }

    [Fact]
    public void Unknown_operator_command_is_refused()
    {
        // Values outside the enum throw ArgumentOutOfRangeException rather than mapping to a
        // default.
        Assert.Throws<ArgumentOutOfRangeException>(() => ProductionOperatorCommands.ToOperationCommand((ProductionOperatorCommand)99));
    }

    [Fact]
    public void Action_gate_runs_manual_operations_through_the_equipment_and_the_policy()
    {
        var equipment = new FakeEquipmentSystem();
        var gate = new EquipmentActionGate(equipment,
            new DefaultOperationPolicyService(new FakeBlackboard(State(mode: OperationMode.Engineering))));

        // BeginManual opens a Manual operation on the equipment for the given scope.
        var handle = gate.BeginManual("stage");
        gate.EnsureCanOperate(handle, "stage.x");
        gate.EnsureHmiCanRun();
        gate.End(handle);

        // EnsureHmiCanRun leaves no trace here, so it consults only the policy; the handle from
        // BeginManual carries the scope through the check and End.
        Assert.Equal(["begin Manual stage", "check stage stage.x", "end stage"], equipment.Calls);
        var production = new EquipmentActionGate(equipment,
            new DefaultOperationPolicyService(new FakeBlackboard(State())));
        // A production-mode state makes the HMI check throw, and a gate built without a policy
        // lets it pass.
        Assert.Throws<OperationPolicyDeniedException>(production.EnsureHmiCanRun);
        new EquipmentActionGate(equipment).EnsureHmiCanRun();
    }

    /// <summary>Records the operation calls the gate makes; the rest of the equipment is not used.</summary>
    private sealed class FakeEquipmentSystem : IEquipmentSystem
    {
        /// <summary>
        /// Calls in the order made, as text naming the call, the scope and the resource.
        /// </summary>
        public List<string> Calls { get; } = [];

        public OperationHandle BeginOperation(EquipmentOperationSource owner, string scope)
        {
            Calls.Add($"begin {owner} {scope}");
            // Each handle gets a fresh id; the other members read back only its scope.
            return new OperationHandle(Guid.NewGuid(), owner, scope);
        }

        public void EndOperation(OperationHandle handle) => Calls.Add($"end {handle.Scope}");

        public void EnsureCanOperate(OperationHandle handle, string resource) => Calls.Add($"check {handle.Scope} {resource}");

        /// <summary>
        /// Members the gate should not touch throw NotSupportedException, so any use of them fails
        /// the test.
        /// </summary>
        public bool IsInitialized => throw new NotSupportedException();
        public bool IsHealthy => throw new NotSupportedException();
        public string LastError => throw new NotSupportedException();
        public IEquipment Equipment => throw new NotSupportedException();
        public IReadOnlyList<IStation> Stations => throw new NotSupportedException();
        public IReadOnlyList<IDriver> Drivers => throw new NotSupportedException();
        public IReadOnlyList<EndpointDirectoryEntry> Endpoints => throw new NotSupportedException();
        public IStation GetStation(string key) => throw new NotSupportedException();
        public bool TryGetStation(string key, out IStation station) => throw new NotSupportedException();
        public Parts.IPart GetPart(string path) => throw new NotSupportedException();
        public bool TryGetPart(string path, out Parts.IPart part) => throw new NotSupportedException();
        public IReadOnlyList<Parts.IPart> FindParts(string pathPrefix) => throw new NotSupportedException();
        public bool TryGetDriver<T>(string driverId, out T driver) where T : class, IDriver => throw new NotSupportedException();
        public IReadOnlyList<IDriver> GetDriversByType(string driverType) => throw new NotSupportedException();
        public Task InitializeAsync(CancellationToken ct = default) => throw new NotSupportedException();
        public Task StopAsync(CancellationToken ct = default) => throw new NotSupportedException();
        public void Shutdown() => throw new NotSupportedException();
        public void ReportFault(string stationKey, AbortReason reason) => throw new NotSupportedException();
        public void ReportEmergencyStop(string? stationKey = null) => throw new NotSupportedException();
        public Task ApplySafetyViolationAsync(Core.Models.SafetyCheckResult result, CancellationToken ct = default) => throw new NotSupportedException();
        /// <summary>
        /// Empty, so disposing the fake never throws.
        /// </summary>
        public void Dispose() { }
    }
}
