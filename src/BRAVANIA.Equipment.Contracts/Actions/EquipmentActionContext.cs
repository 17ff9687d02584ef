using BRAVANIA.Equipment.Operation;

namespace BRAVANIA.Equipment.Actions;

/// <summary>
/// Describes the host-owned context used to invoke one already-authorized action.
/// </summary>
public sealed record EquipmentActionContext
{
    /// <summary>
    /// Initializes an action context.
    /// </summary>
    /// <param name="owner">Owner requesting the action.</param>
    /// <param name="operation">Operation occurrence command context.</param>
    /// <param name="pointRevisionResolver">Optional host-authoritative active point revision resolver.</param>
    public EquipmentActionContext(
        string owner,
        OperationHandle operation,
        Func<Guid, Guid>? pointRevisionResolver = null)
    {
        Owner = owner;
        Operation = operation;
        // Because of its init accessor, a with-expression can replace the resolver, so a copied
        // context may resolve revisions differently.
        PointRevisionResolver = pointRevisionResolver;
    }

    /// <summary>
    /// Gets the owner requesting the action.
    /// </summary>
    public string Owner { get; }

    /// <summary>
    /// Gets the operation occurrence command context.
    /// </summary>
    public OperationHandle Operation { get; }

    /// <summary>
    /// Gets validated action arguments, when supplied by a typed route.
    /// </summary>
    public object? Arguments { get; init; }

    /// <summary>
    /// Gets the optional host-authoritative active point revision resolver.
    /// </summary>
    public Func<Guid, Guid>? PointRevisionResolver { get; init; }

    /// <summary>
    /// Tries to resolve a host-authoritative active point revision.
    /// </summary>
    /// <param name="pointId">Stable point identifier.</param>
    /// <param name="revisionId">Resolved revision when available.</param>
    /// <returns><c>true</c> when a non-empty revision was resolved.</returns>
    public bool TryGetPointRevision(Guid pointId, out Guid revisionId)
    {
        // A missing resolver and a resolver that returns Guid.Empty both end as Guid.Empty, so
        // callers cannot tell them apart. The resolver runs on every call and nothing is cached.
        revisionId = PointRevisionResolver?.Invoke(pointId) ?? Guid.Empty;
        // Guid.Empty is the only unresolved value; any other Guid counts as success.
        return revisionId != Guid.Empty;
    }
}
