using BRAVANIA.Core.Resources;

namespace BRAVANIA.Equipment.Operation;

/// <summary>
/// One equipment operation boundary's operand and policy bundle.
/// Created at each service/orchestrator boundary by <see cref="IOperationContextFactory"/>.
/// </summary>
/// <param name="OperationId">Identifier of this operation.</param>
/// <param name="Source">Equipment-internal operation source.</param>
/// <param name="Policy">Shared policy bundle for this operation (source + state + mode + authority + user + flags).</param>
/// <param name="ParentResource">Optional parent resource that scopes the lock.</param>
public sealed record EquipmentOperationContext(
    Guid OperationId,
    EquipmentOperationSource Source,
    OperationContext Policy,
    ResourceRef? ParentResource = null)
{
    /// <summary>Creates a new context with a fresh OperationId derived from <see cref="Guid.NewGuid()"/>.</summary>
    public static EquipmentOperationContext Create(
        EquipmentOperationSource source,
        OperationContext policy,
        ResourceRef? parentResource = null)
        => new(Guid.NewGuid(), source, policy, parentResource);

    /// <summary>Creates the nested context for a child operation reusing the same OperationId.</summary>
    public EquipmentOperationContext ForChild() => this;
}
