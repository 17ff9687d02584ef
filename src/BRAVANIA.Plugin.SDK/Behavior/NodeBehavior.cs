using System;
using System.Collections.Generic;
using BRAVANIA.Equipment.Operation;
using BRAVANIA.Equipment.StateMachines;
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Plugin.SDK.Behavior;

/// <summary>
/// 一个节点（设备级或工站级）声明的运行期行为。
/// </summary>
public sealed record NodeBehavior
{
    /// <summary>无任何行为声明的空节点（插件未声明时的默认值）。</summary>
    public static readonly NodeBehavior Empty = new();

    /// <summary>
    /// 本节点要绑定的状态机。
    /// </summary>
    public IReadOnlyList<IDeviceStateMachine> AttachedMachines { get; init; } = Array.Empty<IDeviceStateMachine>();

    /// <summary>动作态 → 入口 Flow 槽位。</summary>
    public IReadOnlyDictionary<EquipmentState, StateFlowBindingDef> FlowSlots { get; init; } = new Dictionary<EquipmentState, StateFlowBindingDef>();

    /// <summary>触发器名 → 行为侧 guard。</summary>
    public IReadOnlyDictionary<string, Func<MachineRuntimeState, bool>> Guards { get; init; } = new Dictionary<string, Func<MachineRuntimeState, bool>>(StringComparer.Ordinal);

    /// <summary>是否没有任何行为（任一集合非空即返回 false）。</summary>
    public bool IsEmpty => AttachedMachines.Count == 0 && FlowSlots.Count == 0 && Guards.Count == 0;
}
