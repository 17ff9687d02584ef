using System;
using BRAVANIA.Equipment.Operation;
using BRAVANIA.Equipment.StateMachines;
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Plugin.SDK.Behavior;

/// <summary>
/// 插件声明行为时用于构建 <see cref="MachineBehaviorModel"/> 的构建器。
/// </summary>
public interface IMachineBehaviorBuilder
{
    /// <summary>为设备级节点配置行为。</summary>
    IMachineBehaviorBuilder ForEquipment(Action<IEquipmentBehaviorBuilder> configure);

    /// <summary>
    /// 按工站 Key 配置工站级节点行为。同一 Key 多次配置会累加到同一节点。
    /// </summary>
    /// <param name="key">工站 Key。</param>
    IMachineBehaviorBuilder ForStation(string key, Action<IStationBehaviorBuilder> configure);
}

/// <summary>
/// 单个节点（设备级或工站级）的构建器。
/// </summary>
public interface INodeBehaviorBuilder
{
    /// <summary>挂接一台状态机。同一节点可挂接多台。</summary>
    INodeBehaviorBuilder Attach(IDeviceStateMachine machine);

    /// <summary>绑定某动作态的入口 Flow；仅 <see cref="EqpStateMachineDef.IsFlowState"/> 认可的状态可绑定。</summary>
    INodeBehaviorBuilder OnEnter(EquipmentState state, StateFlowBindingDef binding);

    /// <summary>
    /// 声明某触发器的行为 guard。
    /// </summary>
    INodeBehaviorBuilder Guard(string trigger, Func<MachineRuntimeState, bool> guard);
}

/// <summary>
/// 设备级节点构建器（当前无额外成员）。
/// </summary>
public interface IEquipmentBehaviorBuilder : INodeBehaviorBuilder;

/// <summary>
/// 工站级节点构建器（当前无额外成员）。
/// </summary>
public interface IStationBehaviorBuilder : INodeBehaviorBuilder;
