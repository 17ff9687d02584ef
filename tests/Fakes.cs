/*
 * Test doubles shared by the operation tests. FakeAdjudicator logs every owner and resource it is
 * asked about and, when built with a code, throws a denial carrying that code. FakeBlackboard
 * exposes a snapshot built from the values it is given.
 */
using BRAVANIA.Core.Blackboard;
using BRAVANIA.Equipment.Operation;

namespace BRAVANIA.Equipment.Tests;

/// <summary>Adjudicator that allows every owner, or denies with a given code.</summary>
internal sealed class FakeAdjudicator(string? denyCode = null) : IEquipmentOperationAdjudicator
{
    public List<(EquipmentOperationSource Owner, string? Resource)> Calls { get; } = [];

    public void Adjudicate(EquipmentOperationSource owner, string? resource)
    {
        Calls.Add((owner, resource));
        if (denyCode is not null)
            throw new EquipmentOperationDeniedException(denyCode, "denied by test", resource ?? string.Empty);
    }
}

internal sealed class FakeBlackboard(params object[] values) : IPlatformBlackboard
{
    public PlatformBlackboardSnapshot Snapshot { get; } = new(values);
}
