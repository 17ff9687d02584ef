/*
 * Statically checks an enum-based transition table against four rules and returns the findings
 * sorted, so reports can be compared. Analyze first collapses the table into an adjacency map from
 * each source state to its set of targets. It then reuses one breadth-first search: once from the
 * initial state to find unreachable states, and once per non-fault, non-terminal state to check
 * fault reachability. Dead states come from the adjacency keys alone, and self-loops come from a
 * direct scan of the table. Every member of TState is checked, whether or not it appears in the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRAVANIA.Equipment.Diagnostics;

/// <summary>
/// 状态机静态可达性分析工具。
/// <para>
/// 当前 <see cref="BRAVANIA.Core.Equipment.EquipmentStateMachine{TState,TTrigger}.Fire"/> 的转移表是
/// 运行时 <c>Dictionary&lt;(TState,TTrigger), TState&gt;</c>，转移缺失会在运行时才被
/// <see cref="Exceptions.InvalidStateTransitionException"/> 拦下；分析工具一次性把表扫完，
/// 把"目标机永不可达"提前到设备类装配阶段——回归/审查只需引用本工具即可 CI 化。
/// </para>
/// <para>
/// <b>规则集</b>：<br/>
/// • <c>SM-LINT-01</c> 孤岛：从初始态经转移表广度优先不可达的状态。<br/>
/// • <c>SM-LINT-02</c> 死状态：非终止态但无任何出边（进去就出不来 → 必然卡死）。<br/>
/// • <c>SM-LINT-03</c> 故障完备性缺口：某状态无任何路径可到任一故障态且不是故障态/终止态
///   （即异常链路没有"落入故障态"的出口，故障处理路径不完备）。<br/>
/// • <c>SM-LINT-04</c> 自环警告：目标态等于起始态（通常是“误写 trigger 把状态原样写回”，会让
///   业务看到操作被吃掉却没有错误）。
/// </para>
/// </summary>
public static class StateMachineLint<TState, TTrigger>
    where TState : struct, Enum
    where TTrigger : struct, Enum
{
    /// <summary>
    /// These identifiers are also the primary sort key of the report, and ordinal comparison orders
    /// them 01 through 04.
    /// </summary>
    public const string UnreachableStateRule = "SM-LINT-01";
    public const string NoOutgoingEdgeRule = "SM-LINT-02";
    public const string FaultUnreachableRule = "SM-LINT-03";
    public const string SuspiciousSelfLoopRule = "SM-LINT-04";

    /// <summary>
    /// 对给定转移表做静态分析并返回所有发现；同一输入结果稳定（按 <see cref="StateMachineLintFinding.RuleId"/>
    /// 再按 <see cref="StateMachineLintFinding.Message"/> 排序），调用方可直接比对报告快照。
    /// </summary>
    /// <param name="transitions">运行时转移表（顺序无关）。</param>
    /// <param name="initialState">初始态；广度优先起点，通常是设备类装配时构造的状态机初值
    /// （如 <c>EquipmentState.Idle</c> / <c>EquipmentState.Uninitialized</c>）。</param>
    /// <param name="faultStates">可进入视为"故障态"的全集；用于 SM-LINT-03 故障完备性检查。允许空集——
    /// 空集时本工具直接报一条 SM-LINT-03 缺口（没有故障态可供落地，必然不完备）。</param>
    /// <param name="terminalStates">终止/空闲态全集；终止态本身无出边不报 SM-LINT-02，故障完备性检查时也不要求
    /// 终止态"能落入故障态"。空集表示"没有任何状态允许无出边"，相当于最严格模式。</param>
    public static List<StateMachineLintFinding> Analyze(
        IReadOnlyDictionary<(TState From, TTrigger Trigger), TState> transitions,
        TState initialState,
        IReadOnlyCollection<TState> faultStates,
        IReadOnlyCollection<TState> terminalStates)
    {
        ArgumentNullException.ThrowIfNull(transitions);
        ArgumentNullException.ThrowIfNull(faultStates);
        ArgumentNullException.ThrowIfNull(terminalStates);

        var faults = new HashSet<TState>(faultStates);
        var terminal = new HashSet<TState>(terminalStates);

        // 枚举全集：取 TState 的全部枚举值，未出现在转移表里的状态也会被扫描到。
        var allStates = Enum.GetValues<TState>();

        // Triggers are dropped here because only which state follows which matters, so two
        // triggers from A to B become one edge. Only states with at least one transition get a
        // key.
        var adjacency = new Dictionary<TState, HashSet<TState>>();
        foreach (var kv in transitions)
        {
            if (!adjacency.TryGetValue(kv.Key.From, out var set))
            {
                set = [];
                adjacency[kv.Key.From] = set;
            }

            set.Add(kv.Value);
        }

        var findings = new List<StateMachineLintFinding>();
        // The search result always contains the initial state, so that state is never reported as
        // unreachable, even when it has no edges.
        var reachable = BreadthFirst(adjacency, initialState);

        // SM-LINT-01 孤岛
        foreach (var state in allStates)
        {
            if (reachable.Contains(state))
                continue;
            findings.Add(new StateMachineLintFinding(
                UnreachableStateRule,
                StateMachineLintSeverity.Error,
                $"状态 {state} 从初始态 {initialState} 沿转移表不可达"));
        }

        // SM-LINT-02 死状态（非终止但无出边）
        foreach (var state in allStates)
        {
            if (terminal.Contains(state))
                continue;
            // Any state with an entry counts as having an exit, including one whose only
            // transition is a self-loop. Such a state passes this rule and is caught only by the
            // self-loop warning.
            if (adjacency.ContainsKey(state))
                continue;
            findings.Add(new StateMachineLintFinding(
                NoOutgoingEdgeRule,
                StateMachineLintSeverity.Error,
                $"状态 {state} 非终止态但没有任何出边，进入后无任何恢复路径"));
        }

        // SM-LINT-03 故障完备性：每个非故障/非终止态至少能到达一个故障态
        if (faults.Count == 0)
        {
            // With no fault states declared, one summary finding replaces the per-state check, and
            // the loop below never runs.
            findings.Add(new StateMachineLintFinding(
                FaultUnreachableRule,
                StateMachineLintSeverity.Error,
                "未声明任何故障态，安全完备性无法成立（每个非终止态都必须能落入故障态）"));
        }
        else
        {
            foreach (var state in allStates)
            {
                if (faults.Contains(state) || terminal.Contains(state))
                    continue;

                // Each candidate gets its own search, so the cost grows with the number of states
                // times the number of edges. Example: with A→B and B→F, where F is a fault state,
                // A reaches {A, B, F} and passes. A state C with no transitions reaches only {C}
                // and is reported.
                var reach = BreadthFirst(adjacency, state);
                if (!reach.Overlaps(faults))
                {
                    findings.Add(new StateMachineLintFinding(
                        FaultUnreachableRule,
                        StateMachineLintSeverity.Error,
                        $"状态 {state} 无法到达任何故障态（{string.Join("、", faults)}），异常路径缺失"));
                }
            }
        }

        // SM-LINT-04 自环警告
        foreach (var kv in transitions)
        {
            var (from, _) = kv.Key;
            if (!from.Equals(kv.Value))
                continue;
            findings.Add(new StateMachineLintFinding(
                SuspiciousSelfLoopRule,
                StateMachineLintSeverity.Warning,
                $"状态 {kv.Key.From} 上触发 {kv.Key.Trigger} 为自环（目标态等于起始态），若非有意（如重读同 ID）则为死触发"));
        }

        // Sorting by rule id and then by message, both ordinal, groups the findings of each rule
        // and orders them by text.
        return findings
            .OrderBy(f => f.RuleId, StringComparer.Ordinal)
            .ThenBy(f => f.Message, StringComparer.Ordinal)
            .ToList();
    }

    private static HashSet<TState> BreadthFirst(
        Dictionary<TState, HashSet<TState>> adjacency,
        TState start)
    {
        // The start is marked as visited before the loop, so a cycle back to it is not queued
        // again, and the returned set always includes it.
        var seen = new HashSet<TState> { start };
        var queue = new Queue<TState>();
        queue.Enqueue(start);
        while (queue.Count > 0)
        {
            var node = queue.Dequeue();
            // States without outgoing transitions have no adjacency entry and end that branch of
            // the search.
            if (!adjacency.TryGetValue(node, out var next))
                continue;
            foreach (var t in next)
            {
                // HashSet.Add returns false for visited states, so each state is queued at most
                // once and the search ends even on cyclic tables.
                if (seen.Add(t))
                    queue.Enqueue(t);
            }
        }

        return seen;
    }
}
