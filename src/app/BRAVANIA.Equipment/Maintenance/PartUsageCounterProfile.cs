namespace BRAVANIA.Equipment.Maintenance;

/// <summary>
/// 单个部件的“按动作计数”保养规约——与 PartAction.Trigger=Count 成对，描述“每执行一次这个
/// 动作 UseCounter+1，periodicIndex 由本属性 + 部件的 DueCount 设定共同保养何时刷新”。
/// <para>
/// <b>动机</b>：部件经常是“一个动作 = 一个原子指令 = 一次计数”。
/// 顶头顶针夹紧 / 释放各是一个动作 → 1 周期 = 1 次指令（语义最鲜明）。
/// IC 打印头抽吸 / 取纸各一次 → C 那边 <c>IC_Suck_Times++</c>。
/// 气缸上/下、阻挡器开/关、吸嘴负压开/关……都是同一种形态。
/// 把计数管辖权定义到部件上，就消灭了“动作 A 触发 vs 动作 B 触发”的争论——
/// 用户在 SCADA 配一个部件参数 <see cref="DueCountParam"/> 就决定了 N 次后保养。
/// </para>
/// </summary>
/// <remarks>
/// <para><b>与代码字典 <c>PartUsageCounterProfiles</c> 的关系</b>：
/// 代码字典是 <c>Dictionary&lt;string, string&gt; counters</c>（<c>partPath → counterName</c>），
/// 只描述"谁用哪个 counter"；本 record 提供更丰富的元数据（默认 dueCount、配置
/// 参数名、预警比例），由 Wizard 渲染 PartUsage 卡片、坐标类 runtime 在
/// <c>UseCounter</c> 成功后查 <see cref="WarnRatio"/> 算预警阈值时使用。
/// </para>
/// <para><b>单一真理来源</b>：本 record 只在元数据装配处构造；
/// 坐标类 runtime 不再各自复制一份字典，避免漂移。</para>
/// </remarks>
/// <param name="OperationKey">
/// 稳定操作键（如 <c>"periodic"</c>/<c>"hour"</c>/<c>"minute"</c>/
/// <c>"http"</c>/<c>"ic"</c>），与
/// <c>BRAVANIA.HardwareProfile.Definitions.PartOperationKeys</c> 中导出的常量同名。
/// 同一部件拥有多个 counter 时依靠本字段区分；单 counter 部件使用
/// <see cref="DefaultOperationKey"/>，与历史单 counter 载体（坐标类
/// <c>*UsageCounter</c>）共享同一计数键，保持单 counter 部件计数连续。
/// </param>
/// <param name="DisplayName">Wizard/Web 端展示用的中文名（如 <c>"短顶针保养次数"</c>、<c>"顶针周期"</c>）。</param>
/// <param name="DefaultDueCount">未在 SCADA 配 <see cref="DueCountParam"/> 时的保底阈值（建议走 <c>PartUsageDueCountDefaults</c>）。</param>
/// <param name="DueCountParam">该部件在 PartActions 配置里的保养阈值参数名；缺省 <c>"maintenanceDueCount"</c>，多 counter 部件按不同 key 区分（如 <c>"periodicDueCount"</c>/<c>"hourDueCount"</c>/<c>"minuteDueCount"</c>）。</param>
/// <param name="WarnRatio">预警比例（如 0.8），<c>used / due &gt;= WarnRatio</c> 即预警；由 maintenance-counters.json 的 <c>warn</c> 字段经构造层合并注入。</param>
public sealed record PartUsageCounterProfile(
    string OperationKey,
    string DisplayName,
    long DefaultDueCount,
    string DueCountParam = "maintenanceDueCount",
    double WarnRatio = 0.8)
{
    /// <summary>单 counter 部件使用的操作键。</summary>
    public const string DefaultOperationKey = "operation";
}
