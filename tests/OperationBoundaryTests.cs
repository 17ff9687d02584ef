/*
 * Checks EquipmentOperation, the static gate that lets an operation begin for an owner and scope,
 * claims each resource checked inside it, and releases those claims when it is disposed. The
 * adjudicator is consulted at Begin and at every Check. Overlapping scopes and claimed resources
 * are refused as busy, and the newest operation is the ambient one that Check uses.
 */
using BRAVANIA.Equipment.Capabilities;
using BRAVANIA.Equipment.Operation;
using Xunit;

namespace BRAVANIA.Equipment.Tests;

public sealed class OperationBoundaryTests : IDisposable
{
    /// <summary>
    /// The state is static, so it is reset before and after each test to keep adjudicators and
    /// claims from leaking between tests.
    /// </summary>
    public OperationBoundaryTests() => EquipmentOperation.Reset();

    public void Dispose() => EquipmentOperation.Reset();

    [Fact]
    public void Begin_claims_checked_resources_until_the_operation_is_disposed()
    {
        var adjudicator = new FakeAdjudicator();
        EquipmentOperation.Install(adjudicator);

        // The scope is trimmed before use, the owner reads as Source(scope), and resource names
        // match regardless of case.
        using (EquipmentOperation.Begin(EquipmentOperationSource.Manual, " chamber "))
        {
            EquipmentOperation.Check("chamber.valve");
            Assert.Equal("Manual(chamber)", EquipmentOperation.OwnerOf("CHAMBER.VALVE"));
        }

        Assert.Null(EquipmentOperation.OwnerOf("chamber.valve"));
        // The adjudicator sees the scope at Begin, then each checked resource.
        Assert.Equal(
            [(EquipmentOperationSource.Manual, "chamber"), (EquipmentOperationSource.Manual, "chamber.valve")],
            adjudicator.Calls);
    }

    [Fact]
    public void Begin_is_refused_without_an_adjudicator_and_with_a_denying_one()
    {
        // With no adjudicator installed, Begin is denied by control authority; an installed
        // adjudicator that denies passes its own code through.
        var missing = Assert.Throws<EquipmentOperationDeniedException>(
            () => EquipmentOperation.Begin(EquipmentOperationSource.Flow, "pump"));
        Assert.Equal(EquipmentOperationDeniedCodes.DeniedByControlAuthority, missing.Code);

        EquipmentOperation.Install(new FakeAdjudicator(EquipmentOperationDeniedCodes.DeniedByLicense));
        var denied = Assert.Throws<EquipmentOperationDeniedException>(
            () => EquipmentOperation.Begin(EquipmentOperationSource.Flow, "pump"));
        Assert.Equal(EquipmentOperationDeniedCodes.DeniedByLicense, denied.Code);

        // Reset uninstalls the adjudicator again.
        EquipmentOperation.Install(new FakeAdjudicator());
        EquipmentOperation.Reset();
        // Once Reset removes the adjudicator, Begin without a scope is refused too.
        Assert.Throws<EquipmentOperationDeniedException>(() => EquipmentOperation.Begin(EquipmentOperationSource.Flow));
    }

    [Fact]
    public void Check_outside_an_operation_is_denied()
    {
        EquipmentOperation.Install(new FakeAdjudicator());

        var ex = Assert.Throws<EquipmentOperationDeniedException>(() => EquipmentOperation.Check("door"));

        Assert.Equal(EquipmentOperationDeniedCodes.DeniedByControlAuthority, ex.Code);
        // The denial names the resource it refused.
        Assert.Equal("door", ex.Resource);
    }

    [Fact]
    public async Task A_task_that_outlives_its_operation_is_denied_and_claims_nothing()
    {
        EquipmentOperation.Install(new FakeAdjudicator());
        var go = new TaskCompletionSource();
        Task background;
        // The task starts inside the operation but waits on go until the block has disposed it, so
        // its Check runs after the end and leaves no claim.
        using (EquipmentOperation.Begin(EquipmentOperationSource.Process, "left"))
            background = Task.Run(async () => { await go.Task; EquipmentOperation.Check("shared.valve"); });
        go.SetResult();

        var ex = await Assert.ThrowsAsync<EquipmentOperationDeniedException>(() => background);
        Assert.Equal(EquipmentOperationDeniedCodes.DeniedByControlAuthority, ex.Code);
        Assert.Null(EquipmentOperation.OwnerOf("shared.valve"));
    }

    [Theory]
    [InlineData("a", "a", true)]
    [InlineData("a", "A", true)]
    [InlineData("a", "b", false)]
    [InlineData(null, "b", true)]
    [InlineData("a", null, true)]
    public void Overlapping_scopes_conflict_and_whole_machine_scope_conflicts_with_all(string? first, string? second, bool conflicts)
    {
        EquipmentOperation.Install(new FakeAdjudicator());
        // The same scope in any case conflicts, and a null scope stands for the whole machine and
        // conflicts with any scope; distinct scopes run side by side.
        using var running = EquipmentOperation.Begin(EquipmentOperationSource.Process, first);

        if (conflicts)
        {
            var ex = Assert.Throws<EquipmentOperationDeniedException>(
                () => EquipmentOperation.Begin(EquipmentOperationSource.Manual, second));
            Assert.Equal(EquipmentOperationDeniedCodes.EquipmentBusy, ex.Code);
        }
        else
        {
            using var other = EquipmentOperation.Begin(EquipmentOperationSource.Manual, second);
            Assert.Equal(second, other.Scope);
        }
    }

    [Fact]
    public void A_resource_claimed_by_one_operation_is_busy_for_another_until_it_ends()
    {
        EquipmentOperation.Install(new FakeAdjudicator());
        // Not in a using, so it can be disposed midway; the second Begin then becomes the ambient
        // operation for the next Check.
        var first = EquipmentOperation.Begin(EquipmentOperationSource.Process, "left");
        EquipmentOperation.Check("shared.valve");

        using var second = EquipmentOperation.Begin(EquipmentOperationSource.Manual, "right");
        var ex = Assert.Throws<EquipmentOperationDeniedException>(() => EquipmentOperation.Check("shared.valve"));
        Assert.Equal(EquipmentOperationDeniedCodes.EquipmentBusy, ex.Code);

        first.Dispose();
        // Once first is disposed, its claim is released and the second operation can take the
        // valve.
        EquipmentOperation.Check("shared.valve");
        Assert.Equal("Manual(right)", EquipmentOperation.OwnerOf("shared.valve"));
    }

    [Fact]
    public void Enter_makes_an_operation_ambient_and_dispose_restores_the_previous_one()
    {
        EquipmentOperation.Install(new FakeAdjudicator());
        var outer = EquipmentOperation.Begin(EquipmentOperationSource.Process, "outer");
        var inner = EquipmentOperation.Begin(EquipmentOperationSource.Manual, "inner");

        // Enter makes outer ambient only for its block; afterwards inner is ambient again.
        using (outer.Enter())
        {
            EquipmentOperation.Check("via.enter");
        }
        EquipmentOperation.Check("after.enter");
        Assert.Equal("Process(outer)", EquipmentOperation.OwnerOf("via.enter"));
        Assert.Equal("Manual(inner)", EquipmentOperation.OwnerOf("after.enter"));

        inner.Dispose();
        // A second Dispose is harmless; disposing inner releases its claims and restores outer as
        // the ambient operation.
        inner.Dispose();
        EquipmentOperation.Check("after.inner");
        Assert.Equal("Process(outer)", EquipmentOperation.OwnerOf("after.inner"));
        Assert.Null(EquipmentOperation.OwnerOf("after.enter"));

        outer.Dispose();
        // With both disposed, no operation is ambient, so Check is denied.
        Assert.Throws<EquipmentOperationDeniedException>(() => EquipmentOperation.Check("after.outer"));
    }

    [Fact]
    public void Denied_exception_becomes_a_rejected_result_keeping_its_code()
    {
        var denied = new EquipmentOperationDeniedException(
            EquipmentOperationDeniedCodes.DeniedByLockedControl, "locked", "stage.x");

        var result = denied.ToRejected();

        // The enum name of the code becomes the result's code text, next to the message and the
        // resource.
        Assert.Equal(new EqpCommandResult(EqpCommandStatus.Rejected, "DeniedByLockedControl", "locked", "stage.x"), result);
    }
}
