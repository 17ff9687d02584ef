/*
 * Builds a fixed catalog of one owner's actions, indexed by key. It rejects null entries and
 * duplicate keys, where duplicates are judged by the key's case-insensitive equality. TryGet
 * reports a missing key with false, and GetRequired throws for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRAVANIA.Equipment.Actions;

/// <summary>
/// Owner 一次性回报的设备动作目录（不可变快照）。
/// <para>同一 Owner 内动作键唯一。</para>
/// </summary>
public sealed class EquipmentActionSet
{
    private readonly Dictionary<EquipmentActionKey, EquipmentAction> _actions;

    public EquipmentActionSet(IEnumerable<EquipmentAction> actions)
    {
        ArgumentNullException.ThrowIfNull(actions);

        _actions = new Dictionary<EquipmentActionKey, EquipmentAction>();

        foreach (var action in actions)
        {
            ArgumentNullException.ThrowIfNull(action);

            // If a later action's key equals an earlier one, for example "a" after "A", the whole
            // set fails to build instead of keeping only one of them.
            if (!_actions.TryAdd(action.Key, action))
                throw new InvalidOperationException(
                    $"动作键重复: '{action.Key}'。同一 Owner 内 Key 必须唯一。");
        }

        // All is an array copied once after every action has been added, so later code cannot
        // change the catalog through it.
        All = _actions.Values.ToArray();
    }

    /// <summary>
    /// 按声明顺序枚举动作目录条目。
    /// </summary>
    public IReadOnlyCollection<EquipmentAction> All { get; }

    public bool TryGet(EquipmentActionKey key, out EquipmentAction? action)
    {
        // An empty or default key returns false and null without a dictionary lookup.
        if (key.IsEmpty)
        {
            action = null;
            return false;
        }

        return _actions.TryGetValue(key, out action);
    }

    /// <summary>
    /// 按键获取动作，找不到抛异常（触发主干终止）。
    /// </summary>
    public EquipmentAction GetRequired(EquipmentActionKey key)
    {
        if (key.IsEmpty)
            throw new ArgumentException("设备动作键不能为空。", nameof(key));

        if (_actions.TryGetValue(key, out var action))
            return action;

        throw new KeyNotFoundException($"动作不存在: '{key}'。");
    }

    /// <summary>
    /// Shared empty catalog built from an empty collection expression.
    /// </summary>
    public static EquipmentActionSet Empty { get; } =
        new([]);
}
