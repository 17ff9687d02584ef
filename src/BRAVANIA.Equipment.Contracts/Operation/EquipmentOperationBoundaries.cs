using BRAVANIA.Core.Resources;

namespace BRAVANIA.Equipment.Operation;

/// <summary>
/// Minimal service-facing lease contract.
/// </summary>
public interface IEquipmentOperationLease : IAsyncDisposable, IDisposable
{
    /// <summary>OperationId of the lease owner (operation context identity).</summary>
    Guid OperationId { get; }

    /// <summary>Resource guarded by this lease.</summary>
    ResourceRef Resource { get; }
}

/// <summary>
/// Equipment operation guard boundary. This is the service-facing DI/boundary target.
/// </summary>
public interface IEquipmentOperationGuard
{
    /// <summary>
    /// Enters mutual exclusion on the given resource. Concrete implementations are responsible for
    /// membership/lease-state validation and rejection on conflicts or policy violations.
    /// </summary>
    ValueTask<IEquipmentOperationLease> EnterAsync(
        ResourceRef resource,
        EquipmentOperationContext context,
        CancellationToken cancellationToken);
}
