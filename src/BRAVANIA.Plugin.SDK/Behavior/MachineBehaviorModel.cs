using System;
using System.Collections.Generic;
using BRAVANIA.Equipment.Operation;
using BRAVANIA.Equipment.StateMachines;
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Plugin.SDK.Behavior;

/// <summary>
/// 一台设备的行为全貌：设备级节点 + 若干工站级节点。
/// </summary>
/// <remarks>
/// <para>工站行为与设备行为用同一份结构表达。</para>
/// </remarks>
public sealed record MachineBehaviorModel
{
    /// <summary>无任何行为声明的空模型（设备未声明行为时的默认值）。</summary>
    public static readonly MachineBehaviorModel Empty = new();

    /// <summary>设备级节点行为（可为 <see cref="NodeBehavior.Empty"/>）。</summary>
    public NodeBehavior Equipment { get; init; } = NodeBehavior.Empty;

    /// <summary>工站 Key → 工站级节点行为。</summary>
    public IReadOnlyDictionary<string, NodeBehavior> Stations { get; init; } = new Dictionary<string, NodeBehavior>(StringComparer.Ordinal);

    /// <summary>是否没有任何行为。</summary>
    public bool IsEmpty => Equipment.IsEmpty && Stations.Count == 0;

    /// <summary>按工站 Key 取行为；未声明返回 null。</summary>
    public NodeBehavior? FindStation(string stationKey)
        => Stations.TryGetValue(stationKey, out var node) ? node : null;
}
