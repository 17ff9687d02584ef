/*
 * Defines the handle passed between beginning, checking and ending an operation, and the gate and
 * manager contracts that accept it.
 */
namespace BRAVANIA.Equipment.Operation;

public readonly record struct OperationHandle(Guid OperationId, EquipmentOperationSource Owner, string Scope);

public interface IEquipmentActionGate
{
    OperationHandle BeginManual(string scope);

    void End(OperationHandle handle);

    void EnsureHmiCanRun();

    void EnsureCanOperate(OperationHandle handle, string resource);
}

public interface IEquipmentOperationManager
{
    void EnsureCanOperate(OperationHandle handle, string resource);
}
