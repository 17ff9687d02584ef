/*
 * Checks how a plain part turns a command delegate into an EqpCommandResult: initialization before
 * the work, busy rejection, mapping of thrown exceptions to statuses, and usage counting through
 * the recorder. xUnit builds a new instance for each test, so each test gets a fresh tree with a
 * working "pump" and a "lid" whose initialization throws. The PartOperations tests go through
 * static EquipmentOperation state. That state is reset when the instance is built and again when
 * it is disposed, so an installed adjudicator or open operation does not carry into the next test.
 */
using BRAVANIA.Core.Models;
using BRAVANIA.Equipment.Capabilities;
using BRAVANIA.Equipment.Operation;
using BRAVANIA.Equipment.Parts;
using BRAVANIA.Stubs;
using Xunit;
using static BRAVANIA.Equipment.Tests.PartFixtures;

namespace BRAVANIA.Equipment.Tests;

public sealed class PartCommandTests : IDisposable
{
    /// <summary>
    /// Captures every usage increment the built parts report; tests compare its list to expected
    /// (path, metric, amount) tuples.
    /// </summary>
    private readonly FakeUsageRecorder _recorder = new();
    private readonly PlainPart _pump;

    public PartCommandTests()
    {
        EquipmentOperation.Reset();
        var lid = Part("lid", "plain");
        // The "fail" parameter makes PlainPart.OnInitialize throw, so the lid can never
        // initialize.
        lid.Params["fail"] = "true";
        var tree = Catalog().Build(Options(Part("pump", "plain"), lid), Hardware(), new SimulatedCommService(), _recorder);
        _pump = tree.GetRequired<PlainPart>("pump");
        Lid = tree.GetRequired<PlainPart>("lid");
    }

    private PlainPart Lid { get; }

    public void Dispose() => EquipmentOperation.Reset();

    /// <summary>
    /// The delegate throws when invoked instead of returning a faulted ValueTask, so these tests
    /// cover exceptions raised synchronously by the work.
    /// </summary>
    private static Func<CancellationToken, ValueTask<EqpCommandResult>> Throwing(Exception ex) => _ => throw ex;

    [Fact]
    public async Task A_successful_command_initializes_the_part_and_is_counted()
    {
        var result = await _pump.Command(_ => ValueTask.FromResult(EqpCommandResult.Succeeded("pump")));

        Assert.True(result.IsSuccess);
        Assert.True(_pump.IsInitialized);
        Assert.Equal([("pump", "operation", 1L)], _recorder.Increments);
        // A rejected result adds nothing, so only the earlier success stays counted.
        await _pump.Command(_ => ValueTask.FromResult(EqpCommandResult.Rejected("pump", "No", "no")));
        Assert.Single(_recorder.Increments);
    }

    [Fact]
    public async Task A_second_command_while_one_runs_is_rejected_as_busy()
    {
        var release = new TaskCompletionSource<EqpCommandResult>();
        // The work awaits an uncompleted source, so this command is still running when the second
        // one starts.
        var first = _pump.Command(async _ => await release.Task);

        var second = await _pump.Command(_ => ValueTask.FromResult(EqpCommandResult.Succeeded("pump")));
        // Released only after the second command has returned; releasing earlier could let the
        // first finish, and the second would then not meet a busy part.
        release.SetResult(EqpCommandResult.Succeeded("pump"));

        Assert.Equal((EqpCommandStatus.Rejected, "EquipmentBusy"), (second.Status, second.Code));
        Assert.True((await first).IsSuccess);
    }

    [Fact]
    public async Task A_part_that_cannot_initialize_faults_as_not_ready_without_running_the_work()
    {
        var ran = false;

        // The flag is set only if the work runs; the initialization failure must stop the command
        // before that.
        var result = await Lid.Command(_ => { ran = true; return ValueTask.FromResult(EqpCommandResult.Succeeded("lid")); });

        Assert.Equal((EqpCommandStatus.Faulted, "PartNotReady"), (result.Status, result.Code));
        Assert.False(ran);
        Assert.Empty(_recorder.Increments);
    }

    [Fact]
    public async Task Exceptions_become_rejected_cancelled_or_faulted_results()
    {
        var safety = await _pump.Command(Throwing(new SafetyViolationException("door open")));
        var cancelled = await _pump.Command(Throwing(new OperationCanceledException()));
        var fault = new TimeoutException("no answer");
        var faulted = await _pump.Command(Throwing(fault));
        // The token is already cancelled, so the result is Cancelled even though the work would
        // throw a TimeoutException.
        var precancelled = await _pump.Command(Throwing(fault), new CancellationToken(true));

        Assert.Equal((EqpCommandStatus.Rejected, "DeniedBySafetyViolation", "door open"), (safety.Status, safety.Code, safety.Message));
        Assert.Equal(EqpCommandStatus.Cancelled, cancelled.Status);
        // The fault code is the one PlainPart.Command passes to RunCommandAsync, and the thrown
        // instance itself is kept on the result.
        Assert.Equal((EqpCommandStatus.Faulted, "PlainFault", fault), (faulted.Status, faulted.Code, faulted.Exception));
        Assert.Equal(EqpCommandStatus.Cancelled, precancelled.Status);
        // None of the outcomes above is a success, so nothing is counted.
        Assert.Empty(_recorder.Increments);
    }

    [Fact]
    public async Task PartOperations_run_only_inside_an_operation_and_count_the_operation_key()
    {
        EquipmentOperation.Install(new FakeAdjudicator());
        // This Run happens before any operation has begun, so it is denied with
        // DeniedByControlAuthority despite the installed adjudicator.
        var outside = await _pump.Run("PumpFault", default, _ => ValueTask.FromResult(EqpCommandResult.Succeeded("pump")));

        using var operation = EquipmentOperation.Begin(EquipmentOperationSource.Manual, "pump");
        // In this overload the first argument is the metric key, which the recorder receives in
        // place of "operation"; the fault code comes second.
        var inside = await _pump.Run("strokes", "PumpFault", default, _ => ValueTask.FromResult(EqpCommandResult.Succeeded("pump")));

        Assert.Equal((EqpCommandStatus.Rejected, EquipmentOperationDeniedCodes.DeniedByControlAuthority), (outside.Status, outside.Code));
        Assert.True(inside.IsSuccess);
        Assert.Equal("Manual(pump)", EquipmentOperation.OwnerOf("pump"));
        Assert.Equal([("pump", "strokes", 1L)], _recorder.Increments);
    }

    [Fact]
    public async Task PartOperations_keep_the_denied_code_and_classify_exceptions()
    {
        EquipmentOperation.Install(new FakeAdjudicator());
        // Each block disposes its handle before the next Begin on the same resource.
        using (EquipmentOperation.Begin(EquipmentOperationSource.Manual, "pump"))
        {
            var safety = await _pump.Run("PumpFault", default, Throwing(new SafetyViolationException("estop")));
            var cancelled = await _pump.Run("PumpFault", default, Throwing(new OperationCanceledException()));
            var faulted = await _pump.Run("PumpFault", default, Throwing(new InvalidOperationException("no vacuum")));
            var precancelled = await _pump.Run("PumpFault", new CancellationToken(true), Throwing(new InvalidOperationException()));

            Assert.Equal((EqpCommandStatus.Rejected, "DeniedBySafetyViolation"), (safety.Status, safety.Code));
            Assert.Equal(EqpCommandStatus.Cancelled, cancelled.Status);
            Assert.Equal((EqpCommandStatus.Faulted, "PumpFault", "no vacuum"), (faulted.Status, faulted.Code, faulted.Message));
            Assert.Equal(EqpCommandStatus.Cancelled, precancelled.Status);
        }

        using (EquipmentOperation.Begin(EquipmentOperationSource.Manual, "pump"))
        {
            // The adjudicator is replaced after the operation has begun, and the next Run is
            // denied with the new adjudicator's code, naming the part as the resource.
            EquipmentOperation.Install(new FakeAdjudicator(EquipmentOperationDeniedCodes.DeniedByLockedControl));
            var denied = await _pump.Run("PumpFault", default, _ => ValueTask.FromResult(EqpCommandResult.Succeeded("pump")));

            Assert.Equal((EqpCommandStatus.Rejected, "DeniedByLockedControl", "pump"), (denied.Status, denied.Code, denied.Resource));
        }
        // None of the runs in either block succeeded, so nothing was counted.
        Assert.Empty(_recorder.Increments);
    }
}
