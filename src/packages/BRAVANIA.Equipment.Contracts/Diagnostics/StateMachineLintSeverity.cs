/*
 * Ranks lint findings by severity, from Info (0) up to Error (2).
 */
namespace BRAVANIA.Equipment.Diagnostics;

public enum StateMachineLintSeverity
{
    Info,
    Warning,
    Error
}
