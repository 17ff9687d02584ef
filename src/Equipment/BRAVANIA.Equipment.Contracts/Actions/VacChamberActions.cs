/*
 * Vacuum-chamber operations, each convertible to an EquipmentActionKey.
 */
namespace BRAVANIA.Equipment.Actions;

public enum VacChamberAction
{
    OpenChamber,
    CloseChamber,
    EvacuateChamber,
    VentChamber,
    PurgeChamber,
    SafeShutdown,
    LeakCheckChamber,
    EnableCooling,
    DisableCooling
}

public static class VacChamberActions
{
    /// <summary>
    /// The key is the member's name, e.g. EvacuateChamber gives "EvacuateChamber", so renaming a
    /// member changes its key.
    /// </summary>
    public static EquipmentActionKey ToActionKey(this VacChamberAction action) => new(action.ToString());
}
