namespace BRAVANIA.Equipment.Diagnostics;

/// <summary>
/// 单条 <see cref="StateMachineLint{TState, TTrigger}"/> 规则的发现；只包含规则 ID、严重度及可直接展示的中文消息。
/// <para>
/// 该类型独立成文件而不是内嵌 lint 类——便于 BDD/单测导航跳转（一个发现一个文件可独立命名）。
/// </para>
/// </summary>
/// <param name="RuleId">规则 ID（如 <c>"SM-LINT-01"</c>）；规则集合见 <see cref="StateMachineLint{TState, TTrigger}"/>。</param>
/// <param name="Severity">严重度，区分"必须修"的硬约束（如死状态）与"看一眼"的软约束（如自环）。</param>
/// <param name="Message">该发现能直接展示的中文消息（含状态名 / 触发器名）。</param>
public sealed record StateMachineLintFinding(
    string RuleId,
    StateMachineLintSeverity Severity,
    string Message);
