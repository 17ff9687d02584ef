/*
 * Routes manual operation calls to the equipment system: beginning an operation marks its source
 * as Manual, while ending and resource checks pass the handle straight through. The HMI run check
 * goes to the optional policy service instead.
 */
using BRAVANIA.Equipment.Abstractions;

namespace BRAVANIA.Equipment.Operation;

public sealed class EquipmentActionGate : IEquipmentActionGate
{
    private readonly IEquipmentSystem _equipment;
    private readonly IOperationPolicyService? _policy;

    public EquipmentActionGate(IEquipmentSystem equipment, IOperationPolicyService? policy = null)
    {
        _equipment = equipment ?? throw new ArgumentNullException(nameof(equipment));
        _policy = policy;
    }

    public OperationHandle BeginManual(string scope)
    {
        return _equipment.BeginOperation(EquipmentOperationSource.Manual, scope);
    }

    public void End(OperationHandle handle)
    {
        _equipment.EndOperation(handle);
    }

    public void EnsureHmiCanRun()
    {
        // Without a policy service this check does nothing, so the gate does not block HMI runs.
        _policy?.EnsureCanExecute(OperationCommand.RunFlowDebug, CommandSource.Hmi);
    }

    public void EnsureCanOperate(OperationHandle handle, string resource)
    {
        _equipment.EnsureCanOperate(handle, resource);
    }
}
