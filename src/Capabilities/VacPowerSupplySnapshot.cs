namespace BRAVANIA.Equipment.Capabilities;

/// <summary>
/// 真空工位上一台射频电源的<b>聚合快照</b>（DTO）——Capability 的一方面（功率面）。
/// <para>上游由设备 Owner 实现取真实状态，这里统一成领域值往上抛，应用层只消费这份协议。</para>
/// <para>它是 <c>BRAVANIA.Devices.Contracts.Plasma.Snapshots.PlasmaPowerSupplySnapshot</c> 在
/// Equipment.Contracts 里的镜像：Equipment 不引用 Devices.Contracts（哪怕只是 TFM=net10.0 的抽象件），
/// 同形但归属正确——Devices.Contracts 只被 Drivers 与（仅开发期）Simulators 引用，Apps 不可引用。</para>
/// </summary>
/// <param name="Key">主键（与站点配置里 Smn 用的 PowerSupplyKey 一致——设备自身 key）。</param>
/// <param name="DisplayName">展示名（如 "RF MAN"）。</param>
/// <param name="State">设备来的真实访问态（与领域 I/O Owner 的连接状态一致）。</param>
/// <param name="RequestedPower">下放给该 PS 的当前目标功率设定。</param>
/// <param name="ActualPower">PS 侧报告的实际输出功率。</param>
/// <param name="ReflectedPower">PS 侧报告的反射功率。</param>
/// <param name="InterlockOk">该 PS 的内部互锁总状态（两侧都必须给出「OK」才能正式工艺）。</param>
public sealed record VacPowerSupplySnapshot(
    PowerSupplyKey Key,
    string DisplayName,
    PlasmaPowerSupplyState State,
    Power RequestedPower,
    Power ActualPower,
    Power ReflectedPower,
    bool InterlockOk = false);
