/*
 * Immutable records describing a versioned process recipe with its raw JSON data, and the
 * equipment, driver and snapshot lookups bound to one activation.
 */
namespace BRAVANIA.Plugin.SDK;

public sealed record ProcessRecipe(
    Guid RecipeId,
    int VersionNo,
    Guid? ProcessId,
    string Name,
    string DataJson);

public sealed record ProcessExecutionBinding(
    Guid ActivationId,
    string EquipmentId,
    string DriverName,
    string? ChamberKey,
    IReadOnlyCollection<string> CapabilitySnapshot,
    IReadOnlyDictionary<string, string> ResourceResolutionSnapshot,
    IReadOnlyDictionary<Guid, Guid> PointRevisionSnapshot);
