/*
 * Pairs a flow id with an action state as the binding stored per action key, and gives one lookup
 * that raises an exception for a missing or null binding instead of returning null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BRAVANIA.Equipment.Actions;

/// <summary>
/// Flow Action 首次进入入口时绑定的业务判定状态。
/// <para>Flow ActiveState 用于展示，<see cref="State"/> 用于设备业务判定。</para>
/// </summary>
public sealed record EquipmentActionBinding(
    System.Guid FlowId,
    EquipmentActionState State);

/// <summary>
/// 设备动作绑定读取辅助。
/// </summary>
public static class EquipmentActionBindingExtensions
{
    /// <summary>
    /// 按动作键读取已注入的绑定；缺失通常表示骨架、配置或注入边界错误。
    /// </summary>
    public static EquipmentActionBinding GetRequired(
        this IReadOnlyDictionary<EquipmentActionKey, EquipmentActionBinding> actions,
        EquipmentActionKey actionKey)
    {
        ArgumentNullException.ThrowIfNull(actions);

        if (actionKey.IsEmpty)
            throw new ArgumentException("设备动作键不能为空。", nameof(actionKey));

        // A key that is present but maps to null counts as missing and falls through to the
        // KeyNotFoundException.
        if (actions.TryGetValue(actionKey, out var binding) && binding is not null)
            return binding;

        throw new KeyNotFoundException(
            $"设备动作绑定不存在: '{actionKey}'。请确认动作骨架已生成。");
    }
}
