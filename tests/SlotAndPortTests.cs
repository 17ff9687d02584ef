/*
 * These tests check how a ValvePart, built from a declaration through the PartFixtures helpers,
 * binds its named ports to simulated IO channels. They also cover ResourceSlot, the handle type
 * behind those ports, and how it reads, writes, waits and drives a pair of coils. Binding happens
 * when the part is built. A port whose resource is missing, unknown or of the wrong kind stays
 * unbound and keeps a reason. EnsureInitialized then fails the part only when a port it requires
 * is unbound. Slots can also be created, bound and cleared directly through ResourceSlots.
 */
using BRAVANIA.Core.Hardware;
using BRAVANIA.Equipment.Cfg;
using BRAVANIA.Equipment.Parts;
using BRAVANIA.Motion.Abstractions;
using BRAVANIA.Stubs;
using Xunit;
using static BRAVANIA.Equipment.Tests.PartFixtures;

namespace BRAVANIA.Equipment.Tests;

public sealed class SlotAndPortTests
{
    /// <summary>
    /// xUnit creates a new test class instance for each test, so every test gets its own simulated
    /// cards.
    /// </summary>
    private readonly SimulatedIoCards _hardware = Hardware();

    /// <summary>
    /// Builds the whole fixture catalog with this one declaration and takes the valve out by the
    /// declaration's id.
    /// </summary>
    private ValvePart BuildValve(PartDecl declaration) =>
        Build(Catalog(), _hardware, declaration).GetRequired<ValvePart>(declaration.Id);

    [Fact]
    public void Bound_ports_and_slots_drive_simulated_outputs_and_read_simulated_inputs()
    {
        var valve = BuildValve(Valve());
        valve.EnsureInitialized();
        _hardware.Di(Di0).Value = true;
        _hardware.Ai(Ai0).Value = 0.25;

        valve.Open.Set(true);
        valve.Setpoint.Set(4.5);

        Assert.True(_hardware.Do(Do0).Read());
        Assert.True(valve.Open.Read());
        Assert.Equal(4.5, _hardware.Ao(Ao0).Read());
        Assert.True(valve.Closed.Read());
        Assert.Equal(0.25, valve.Pressure.Read());
        Assert.Equal(0.25, valve.Pressure.TryRead());
        // Path joins the part id and the port key, while BoundResourceKey holds the resource key
        // that was bound.
        Assert.Equal(("valve.Open", "Open", Do0), (valve.Open.Path, valve.Open.Key, valve.Open.BoundResourceKey));
        Assert.Equal(HardwareResourceKeyKind.AnalogInput, valve.Pressure.Kind);
    }

    [Fact]
    public async Task Port_and_slot_waits_complete_when_the_input_arrives_and_fail_after_the_timeout()
    {
        var valve = BuildValve(Valve());
        // This slot stands alone, outside any part, and is bound to the same input as the valve's
        // Closed port.
        var slot = (ResourceSlot<IDigitalInput>)ResourceSlots.Create(typeof(IDigitalInput), "valve.closed", "closed", "Closed");
        ResourceSlots.Bind(slot, _hardware.Di(Di0), Di0);

        // The wait starts while the input is still false and completes once the input turns true;
        // 5000 is only an upper bound.
        var waiting = valve.Closed.WaitAsync(true, 5_000);
        _hardware.Di(Di0).Value = true;

        Assert.True(await waiting);
        Assert.True(await slot.WaitAsync(true, 10));
        // When the awaited value never arrives, the wait returns false after the timeout instead
        // of throwing.
        Assert.False(await slot.WaitAsync(false, 20));
        Assert.True(slot.TryRead());
    }

    [Fact]
    public void Dual_coil_drives_one_coil_at_a_time_and_falls_back_to_a_single_coil()
    {
        var valve = BuildValve(Valve());
        var single = Valve("single");
        single.Ports.RemoveAll(port => port.Key == "Reverse");
        var singleValve = Build(Catalog(), _hardware, single).GetRequired<ValvePart>("single");
        // The ports are rebound to interlocked coils, so a coil can only energise while the other
        // one is off.
        ResourceSlots.Bind(valve.Open, new InterlockedCoil(_hardware.Do(Do0), _hardware.Do(Do1)), Do0);
        ResourceSlots.Bind(valve.Reverse, new InterlockedCoil(_hardware.Do(Do1), _hardware.Do(Do0)), Do1);

        // Both coils start off, so the forward coil goes off and the reverse coil comes on.
        valve.Open.DriveDualCoil(valve.Reverse, forwardOn: false);
        Assert.Equal((false, true), (_hardware.Do(Do0).Read(), _hardware.Do(Do1).Read()));
        // Here the reverse coil is on, so DriveDualCoil must switch it off before energising
        // forward; the other order would be refused by the interlock and leave Do0 off.
        valve.Open.DriveDualCoil(valve.Reverse, forwardOn: true);
        Assert.Equal((true, false), (_hardware.Do(Do0).Read(), _hardware.Do(Do1).Read()));

        // This valve has no Reverse port, so DriveDualCoil only drives its forward coil off. Do0
        // was on from the step above, which is why both outputs now read false.
        singleValve.Open.DriveDualCoil(singleValve.Reverse, forwardOn: false);
        Assert.Equal((false, false), (_hardware.Do(Do0).Read(), _hardware.Do(Do1).Read()));
    }

    [Fact]
    public void Slot_dual_coil_and_writes_go_through_the_slot_operations()
    {
        var forward = (ResourceSlot<IDigitalOutput>)ResourceSlots.Create(typeof(IDigitalOutput), "v.f", "f", "F");
        var reverse = (ResourceSlot<IDigitalOutput>)ResourceSlots.Create(typeof(IDigitalOutput), "v.r", "r", "R");
        ResourceSlots.Bind(forward, new InterlockedCoil(_hardware.Do(Do0), _hardware.Do(Do1)), Do0);

        // The reverse slot is not bound yet, so only the forward coil is driven and the unbound
        // reverse is skipped.
        forward.DriveDualCoil(reverse, forwardOn: true);
        Assert.True(forward.Read());
        ResourceSlots.Bind(reverse, new InterlockedCoil(_hardware.Do(Do1), _hardware.Do(Do0)), Do1);
        forward.DriveDualCoil(reverse, forwardOn: false);
        Assert.Equal((false, true), (forward.Read(), reverse.Read()));
    }

    /// <summary>A coil whose hardware refuses to energise it while the other coil of its valve is on.</summary>
    private sealed class InterlockedCoil(SimulatedDigitalOutput output, SimulatedDigitalOutput other) : IDigitalOutput
    {
        public string Name => output.Name;
        /// <summary>
        /// Asking to energise while the other coil is on returns false without writing; in every
        /// other case the call goes through to the output's own Set.
        /// </summary>
        public bool Set(bool value) => !(value && other.Read()) && output.Set(value);
        public bool Read() => output.Read();
    }

    /// <summary>
    /// A port entry with no resource keeps its configured reason. Ports missing from the
    /// declaration get a default reason. Neither case stops the part from initializing.
    /// </summary>
    [Fact]
    public void An_unbound_optional_port_keeps_its_configured_reason_and_the_part_stays_usable()
    {
        var declaration = Valve();
        declaration.Ports.RemoveAll(port => port.Key is "Closed" or "Reverse");
        // The key is lower case but still reaches the Closed port, so keys are matched without
        // regard to case.
        declaration.Ports.Add(new PartPortConfiguration { Key = "closed", UnboundReason = "no sensor fitted" });
        var valve = BuildValve(declaration);

        valve.EnsureInitialized();
        Assert.False(valve.Closed.IsBound);
        Assert.Equal("no sensor fitted", valve.Closed.UnboundReason);
        Assert.Null(valve.Closed.TryRead());
        // Read on an unbound port throws with the reason in the message, while TryRead returns
        // null.
        Assert.Contains("no sensor fitted", Assert.Throws<InvalidOperationException>(() => valve.Closed.Read()).Message);
        Assert.Equal("未在绑定表中配置", valve.Reverse.UnboundReason);
        Assert.Equal("未在绑定表中配置", valve.Lamp.UnboundReason);
        Assert.Null(valve.Lamp.TryGet());
        Assert.Contains("valve.Lamp", Assert.Throws<InvalidOperationException>(() => valve.Lamp.Set(true)).Message);
    }

    [Fact]
    public void A_required_port_with_a_resource_of_another_kind_fails_the_part()
    {
        var declaration = Valve();
        // Ports[0] is the Open entry in the fixture; its resource is swapped for a digital input.
        declaration.Ports[0] = Port("Open", HardwareResourceKeyKind.DigitalInput, Di0);
        var valve = BuildValve(declaration);

        Assert.False(valve.Open.IsBound);
        Assert.Contains("不匹配", valve.Open.UnboundReason);
        // Open is required, so its mismatch makes EnsureInitialized throw with the port named and
        // leaves the part in the Failed state.
        var ex = Assert.Throws<InvalidOperationException>(valve.EnsureInitialized);
        Assert.Contains("Open", ex.Message);
        Assert.Equal(PartInitializationState.Failed, valve.InitializationState);
    }

    [Fact]
    public void Unknown_keys_and_motion_resources_leave_the_handle_unbound()
    {
        var declaration = Valve();
        // Ports[3] gets a key that no simulated card provides, and Ports[4] gets a motion resource
        // on an analog-output port.
        declaration.Ports[3] = Port("Pressure", HardwareResourceKeyKind.AnalogInput, "Hardware:9.AI0");
        declaration.Ports[4] = new PartPortConfiguration { Key = "Setpoint", Resource = new(HardwareResourceKeyKind.Motion, "Hardware:0:Axis0") };
        var valve = BuildValve(declaration);

        Assert.Contains("Hardware:9.AI0", valve.Pressure.UnboundReason);
        Assert.Null(valve.Pressure.TryRead());
        Assert.False(valve.Setpoint.IsBound);
        // Neither unbound port is required, so initialization still succeeds.
        valve.EnsureInitialized();
    }

    [Fact]
    public void Slot_kinds_cover_the_endpoint_interfaces_and_refuse_other_types()
    {
        // ResourceSlotKinds maps each endpoint interface to its resource kind. Any other type has
        // no kind, and slot creation rejects it. Bind and MarkUnbound reject objects that are not
        // slots.
        Assert.True(ResourceSlotKinds.TryGet(typeof(IMotionAxis), out var axis));
        Assert.Equal(HardwareResourceKeyKind.Motion, axis);
        Assert.True(ResourceSlotKinds.TryGet(typeof(IAnalogOutput), out var ao));
        Assert.Equal(HardwareResourceKeyKind.AnalogOutput, ao);
        Assert.False(ResourceSlotKinds.TryGet(typeof(string), out _));
        Assert.Throws<InvalidOperationException>(() => ResourceSlots.Create(typeof(string), "p", "k", "n"));
        Assert.Throws<InvalidOperationException>(() => ResourceSlots.Bind(new object(), new object(), "k"));
        Assert.Throws<InvalidOperationException>(() => ResourceSlots.MarkUnbound(new object(), "r"));
    }

    [Fact]
    public void A_slot_bound_to_the_wrong_endpoint_refuses_and_mark_unbound_clears_it()
    {
        var slot = (ResourceSlot<IDigitalOutput>)ResourceSlots.Create(typeof(IDigitalOutput), "v.out", "out", "Out");
        // Bind accepts a digital input in an output slot; the mismatch only shows when an
        // operation calls Require.
        ResourceSlots.Bind(slot, _hardware.Di(Di0), Di0);

        Assert.Contains("不匹配", Assert.Throws<InvalidOperationException>(() => slot.Require("Set")).Message);
        ResourceSlots.MarkUnbound(slot, "removed");
        // MarkUnbound clears the endpoint and empties BoundResourceKey.
        Assert.Equal((false, "removed", null, ""), (slot.IsBound, slot.UnboundReason, slot.TryGet(), slot.BoundResourceKey));

        var valve = BuildValve(Valve());
        ResourceSlots.MarkUnbound(valve.Open, "removed");
        Assert.Equal((false, "removed", ""), (valve.Open.IsBound, valve.Open.UnboundReason, valve.Open.BoundResourceKey));
    }
}
