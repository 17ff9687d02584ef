/*
 * Collects plugin behavior declarations into one equipment node and a set of station nodes keyed
 * by station key, then turns them into a MachineBehaviorModel. ForEquipment and ForStation each
 * pass a node builder to the caller's callback, which calls Attach, OnEnter and Guard on it, and
 * Build then builds every node. Repeated calls to ForEquipment, or to ForStation with the same
 * key, keep adding to the same node builder.
 */
using System;
using System.Collections.Generic;
using BRAVANIA.Equipment.Operation;
using BRAVANIA.Equipment.States;
using BRAVANIA.Equipment.StateMachines;

namespace BRAVANIA.Plugin.SDK.Behavior;

/// <summary>
/// 完整 <see cref="IMachineBehaviorBuilder"/> 实现，产出 <see cref="MachineBehaviorModel"/>。
/// </summary>
public sealed class MachineBehaviorBuilder : IMachineBehaviorBuilder
{
    private readonly NodeBehaviorBuilder _equipment = new();
    /// <summary>
    /// Station keys compare ordinally, so "A" and "a" are separate stations.
    /// </summary>
    private readonly Dictionary<string, NodeBehaviorBuilder> _stations = new(StringComparer.Ordinal);

    public IMachineBehaviorBuilder ForEquipment(Action<IEquipmentBehaviorBuilder> configure)
    {
        ArgumentNullException.ThrowIfNull(configure);
        configure(_equipment);
        return this;
    }

    public IMachineBehaviorBuilder ForStation(string key, Action<IStationBehaviorBuilder> configure)
    {
        if (string.IsNullOrWhiteSpace(key))
            throw new ArgumentException("工站 Key 不能为空", nameof(key));
        ArgumentNullException.ThrowIfNull(configure);

        // The first call for a key creates its node builder, and later calls with that key reuse
        // it, so declarations accumulate on one node.
        if (!_stations.TryGetValue(key, out var station))
        {
            station = new NodeBehaviorBuilder();
            _stations[key] = station;
        }

        configure(station);
        return this;
    }

    public MachineBehaviorModel Build()
    {
        // The output dictionary also compares ordinally, so station lookups on the model match the
        // keys exactly as they were declared.
        var stations = new Dictionary<string, NodeBehavior>(_stations.Count, StringComparer.Ordinal);
        foreach (var (key, builder) in _stations)
            stations[key] = builder.Build();
        return new MachineBehaviorModel
        {
            Equipment = _equipment.Build(),
            Stations = stations
        };
    }

    /// <summary>
    /// 设备 / 工站共用的节点构建器。
    /// </summary>
    private sealed class NodeBehaviorBuilder : IEquipmentBehaviorBuilder, IStationBehaviorBuilder
    {
        private readonly List<IDeviceStateMachine> _machines = new();
        /// <summary>
        /// Holds one flow binding per action state, so a later OnEnter for the same state replaces
        /// the earlier one.
        /// </summary>
        private readonly Dictionary<EquipmentState, StateFlowBindingDef> _flowSlots = new();
        private readonly Dictionary<string, Func<MachineRuntimeState, bool>> _guards = new(StringComparer.Ordinal);

        public INodeBehaviorBuilder Attach(IDeviceStateMachine machine)
        {
            ArgumentNullException.ThrowIfNull(machine);
            _machines.Add(machine);
            return this;
        }

        public INodeBehaviorBuilder OnEnter(EquipmentState state, StateFlowBindingDef binding)
        {
            ArgumentNullException.ThrowIfNull(binding);
            if (!EqpStateMachineDef.IsFlowState(state))
                throw new ArgumentException($"状态 {state} 不是允许绑定入口 Flow 的动作态。", nameof(state));
            if (binding.ProjectId == Guid.Empty)
                throw new ArgumentException("ProjectId 不能为空。", nameof(binding));
            if (string.IsNullOrWhiteSpace(binding.ProjectVersion))
                throw new ArgumentException("ProjectVersion 不能为空。", nameof(binding));
            // FlowId may be Guid.Empty only on the code channel, which needs a CodeHandlerKey
            // instead. For example, Channel Code with an empty FlowId and CodeHandlerKey "x"
            // passes, while any other channel with an empty FlowId throws.
            if (binding.FlowId == Guid.Empty && binding.Channel != StateFlowChannel.Code)
                throw new ArgumentException("FlowId 不能为空。", nameof(binding));
            if (binding.Channel == StateFlowChannel.Code
                && string.IsNullOrWhiteSpace(binding.CodeHandlerKey))
                throw new ArgumentException("代码通道必须声明 CodeHandlerKey。", nameof(binding));
            // The binding is stored as a copy with ProjectVersion trimmed, so " 1.0 " is kept as
            // "1.0".
            _flowSlots[state] = binding with { ProjectVersion = binding.ProjectVersion.Trim() };
            return this;
        }

        public INodeBehaviorBuilder Guard(string trigger, Func<MachineRuntimeState, bool> guard)
        {
            if (string.IsNullOrWhiteSpace(trigger))
                throw new ArgumentException("触发器名不能为空", nameof(trigger));
            ArgumentNullException.ThrowIfNull(guard);
            // 同名触发器覆盖先前的声明。
            _guards[trigger] = guard;
            return this;
        }

        /// <summary>
        /// FlowSlots and Guards are copied into new dictionaries here, so later OnEnter or Guard
        /// calls on this builder do not change a node that was already built.
        /// </summary>
        public NodeBehavior Build() => new()
        {
            AttachedMachines = _machines.AsReadOnly(),
            FlowSlots = new Dictionary<EquipmentState, StateFlowBindingDef>(_flowSlots),
            Guards = new Dictionary<string, Func<MachineRuntimeState, bool>>(_guards, StringComparer.Ordinal)
        };
    }
}
