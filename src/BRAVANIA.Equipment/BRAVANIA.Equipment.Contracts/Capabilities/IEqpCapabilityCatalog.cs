using BRAVANIA.Core.Resources;

namespace BRAVANIA.Equipment.Capabilities;

/// <summary>
/// Equipment-scoped queryable access to attached capability instances.
/// </summary>
public interface IEqpCapabilityCatalog
{
    IReadOnlyList<TCapability> GetAll<TCapability>()
        where TCapability : class, IEquipmentCapability;

    /// <summary>
    /// Check the result before using capability; the class constraint allows it to be null.
    /// </summary>
    bool TryResolve<TCapability>(ResourceRef reference, out TCapability capability)
        where TCapability : class, IEquipmentCapability;
}
