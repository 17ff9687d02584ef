namespace BRAVANIA.Equipment.Capabilities;

/// <summary>
/// Equipment-scoped access surface for capability consumers.
/// </summary>
public interface IEqpCapabilityProvider
{
    /// <summary>
    /// Items are typed only as IEquipmentCapability; callers filter by type.
    /// </summary>
    IReadOnlyCollection<IEquipmentCapability> GetCapabilities();
}
