/*
 * Defines command result statuses, a base capability interface that adds a reference string to a
 * part, and hints for why a process ended.
 */
using BRAVANIA.Core.Models;
using BRAVANIA.Equipment.Actions;
using BRAVANIA.Equipment.Parts;

namespace BRAVANIA.Equipment.Capabilities;

public enum EqpCommandStatus
{
    Succeeded,
    Rejected,
    TimedOut,
    Cancelled,
    Faulted
}

public interface IEquipmentCapability : IPart
{
    string Reference { get; }
}

public enum ProcessEndReasonHint
{
    Completed,
    ProcessFailure,
    OperatorAbort,
    EquipmentFault,
    EmergencyStop,
    SafetyViolation
}
