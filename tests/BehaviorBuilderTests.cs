/*
 * Tests MachineBehaviorBuilder. Equipment and station nodes collect attached machines, on-enter
 * flow bindings per EquipmentState and named guards over MachineRuntimeState. Build turns these
 * into a MachineBehaviorModel. The tests also cover the empty model, repeated configuration of one
 * station, refused states and incomplete bindings, and the Code channel.
 */
using BRAVANIA.Equipment.Operation;
using BRAVANIA.Equipment.States;
using BRAVANIA.Plugin.SDK.Behavior;
using Xunit;

namespace BRAVANIA.Equipment.Tests;

public sealed class BehaviorBuilderTests
{
    /// <summary>
    /// These static non-empty Guids give every binding from the helper a complete project and flow
    /// identity.
    /// </summary>
    private static readonly Guid Project = Guid.NewGuid();
    private static readonly Guid Flow = Guid.NewGuid();

    /// <summary>
    /// The defaults make a complete Flow-channel binding. Each named argument lets one row break a
    /// single field, and the padded version " 1.2 " checks trimming (expected back as "1.2").
    /// </summary>
    private static StateFlowBindingDef Binding(
        Guid? projectId = null, string version = " 1.2 ", Guid? flowId = null,
        StateFlowChannel channel = StateFlowChannel.Flow, string? handler = null) =>
        new() { ProjectId = projectId ?? Project, ProjectVersion = version, FlowId = flowId ?? Flow, Channel = channel, CodeHandlerKey = handler };

    [Fact]
    public void Build_gives_the_equipment_and_station_behavior_that_was_declared()
    {
        var door = new DoorMachine();
        Func<MachineRuntimeState, bool> guard = state => state.MotionRuntimeReady;

        var builder = new MachineBehaviorBuilder();
        builder.ForEquipment(node => node.Attach(door).OnEnter(EquipmentState.Running, Binding()))
            .ForStation("Load", node => node.Guard("Start", guard));
        var model = builder.Build();

        Assert.False(model.IsEmpty);
        Assert.Equal([door], model.Equipment.AttachedMachines);
        Assert.Equal("1.2", model.Equipment.FlowSlots[EquipmentState.Running].ProjectVersion);
        Assert.Same(guard, model.FindStation("Load")!.Guards["Start"]);
        // Station lookup here is case-sensitive: "load" is expected to miss, unlike the action
        // keys.
        Assert.Null(model.FindStation("load"));
        // The station has a guard but no flow slots, and it is still not empty, so guards alone
        // count toward non-emptiness.
        Assert.True(model.FindStation("Load")!.FlowSlots.Count == 0 && !model.FindStation("Load")!.IsEmpty);
    }

    [Fact]
    public void An_empty_builder_gives_an_empty_model()
    {
        var model = new MachineBehaviorBuilder().Build();

        Assert.True(model.IsEmpty);
        Assert.True(model.Equipment.IsEmpty);
        Assert.True(MachineBehaviorModel.Empty.IsEmpty);
    }

    [Fact]
    public void A_station_configured_twice_accumulates_and_a_repeated_guard_keeps_the_last()
    {
        Func<MachineRuntimeState, bool> first = _ => true, last = _ => false;

        var builder = new MachineBehaviorBuilder();
        builder.ForStation("Load", node => node.Guard("Start", first).OnEnter(EquipmentState.Resetting, Binding()))
            .ForStation("Load", node => node.Guard("Start", last).Guard("Pause", first));
        var station = builder.Build().Stations["Load"];

        Assert.Same(last, station.Guards["Start"]);
        // Order() sorts the keys so the assertion does not depend on dictionary order.
        Assert.Equal(["Pause", "Start"], station.Guards.Keys.Order());
        Assert.Single(station.FlowSlots);
    }

    /// <summary>
    /// Each row breaks one rule: Idle is not accepted as an on-enter state, or the project id is
    /// empty, or the version is blank, or the flow id is empty on the Flow channel, or the handler
    /// is blank on the Code channel.
    /// </summary>
    public static TheoryData<EquipmentState, StateFlowBindingDef> RefusedBindings => new()
    {
        { EquipmentState.Idle, Binding() },
        { EquipmentState.Running, Binding(projectId: Guid.Empty) },
        { EquipmentState.Running, Binding(version: "  ") },
        { EquipmentState.Running, Binding(flowId: Guid.Empty) },
        { EquipmentState.Running, Binding(channel: StateFlowChannel.Code, handler: " ") },
    };

    [Theory]
    [MemberData(nameof(RefusedBindings))]
    public void OnEnter_refuses_non_flow_states_and_incomplete_bindings(EquipmentState state, StateFlowBindingDef binding)
    {
        var builder = new MachineBehaviorBuilder();

        Assert.Throws<ArgumentException>(() => builder.ForEquipment(node => node.OnEnter(state, binding)));
    }

    [Fact]
    public void The_code_channel_needs_a_handler_but_no_flow()
    {
        var builder = new MachineBehaviorBuilder();
        // Guid.Empty as the flow is accepted because the Code channel needs a CodeHandlerKey
        // instead of a FlowId.
        builder.ForEquipment(node => node.OnEnter(EquipmentState.Running, Binding(flowId: Guid.Empty, channel: StateFlowChannel.Code, handler: "run")));
        var model = builder.Build();

        Assert.Equal("run", model.Equipment.FlowSlots[EquipmentState.Running].CodeHandlerKey);
    }

    [Fact]
    public void Builder_refuses_blank_station_keys_and_triggers()
    {
        var builder = new MachineBehaviorBuilder();

        Assert.Throws<ArgumentException>(() => builder.ForStation(" ", _ => { }));
        // An empty trigger is refused just as a whitespace station key is.
        Assert.Throws<ArgumentException>(() => builder.ForEquipment(node => node.Guard("", _ => true)));
    }
}
