/*
 * Declares a per-equipment store of action bindings, keyed first by equipment name and then by
 * action key. It supports reading one or all bindings, replacing the whole store from a snapshot,
 * conditionally adding a binding and updating an action's state.
 */
namespace BRAVANIA.Equipment.Actions;

/// <summary>设备实例动作绑定存储抽象。</summary>
public interface IEquipmentActionBindingStore
{
    System.Collections.Generic.IReadOnlyDictionary<EquipmentActionKey, EquipmentActionBinding> GetBindings(string equipment);

    bool TryGetBinding(string equipment, EquipmentActionKey actionKey, out EquipmentActionBinding binding);

    /// <summary>
    /// The snapshot has the same two-level shape as the store: equipment name, then action key,
    /// then binding.
    /// </summary>
    void ReplaceAll(System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyDictionary<EquipmentActionKey, EquipmentActionBinding>> snapshot);

    bool TryAddMissing(string equipment, EquipmentActionKey actionKey, EquipmentActionBinding binding);

    void SetState(string equipment, EquipmentActionKey actionKey, EquipmentActionState state);
}
