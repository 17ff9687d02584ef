using BRAVANIA.Core.Abstractions;
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Equipment.Operation;

/// <summary>
/// Shared policy data of an equipment operation: command source, equipment state,
/// operation mode, control authority, user and blocking flags.
/// Handed to <see cref="IEquipmentOperationGuard.EnterAsync"/> as part of
/// <see cref="EquipmentOperationContext"/>.
/// </summary>
public sealed record OperationContext(
    CommandSource CommandSource,
    EquipmentState EquipmentState,
    OperationMode OperationMode,
    CtrlAuthoritySnapshot ControlAuthority,
    UserInfo? User = null,
    bool HasBlockingAlarm = false,
    bool HasSafetyViolation = false)
{
    /// <summary>Creates context for a local HMI command with local control authority.</summary>
    public static OperationContext CreateLocal(
        EquipmentState equipmentState,
        OperationMode operationMode = OperationMode.Production) =>
        new(
            CommandSource.Hmi,
            equipmentState,
            operationMode,
            CtrlAuthoritySnapshot.Local);
}

/// <summary>
/// Factory that must be called by the service at each operation boundary to create an <see cref="OperationContext"/>.
/// </summary>
public interface IOperationContextFactory
{
    /// <summary>Creates context for a single operation from the given source.</summary>
    OperationContext Create(CommandSource source);
}

/// <summary>
/// Equipment operation mode. Distinguishes local manual operation from production execution.
/// </summary>
public enum OperationMode
{
    /// <summary>Local control/settings/demo.</summary>
    Manual,
    /// <summary>Formal execution.</summary>
    Production,
    /// <summary>
    /// Members take implicit values in declaration order (Manual = 0, Production = 1, Archive = 2,
    /// and so on), so inserting or reordering a member changes the number of every member after it.
    /// </summary>
    Archive,
    GoldenTest,
    Debug,
    Maintenance,
    /// <summary>
    /// Engineering holds the highest value, 6. A member appended after it takes 7 and leaves
    /// existing values unchanged.
    /// </summary>
    Engineering
}
