/*
 * Holds the string result codes for actions: success, failure, busy equipment and refusal because
 * of a safety violation.
 */
namespace BRAVANIA.Equipment.Actions;

public static class EquipmentActionCodes
{
    public const string Succeeded = "Succeeded";
    public const string Failed = "Failed";
    public const string EquipmentBusy = "EquipmentBusy";
    public const string DeniedBySafetyViolation = "DeniedBySafetyViolation";
}
