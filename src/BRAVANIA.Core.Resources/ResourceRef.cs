namespace BRAVANIA.Core.Resources;

/// <summary>
/// 平台资源种类：IO/轴/TCP 基础资源与功能资源段成员。
/// </summary>
public enum ResourceKind
{
    Custom,
    DigitalInput,
    DigitalOutput,
    AnalogInput,
    AnalogOutput,
    MotionAxis,
    Tcp,
    AxisMotion,
    PressureGauge,
    VacuumGauge,
    VoltmeterGauge,
    Flowmeter,
    GasFlowValve,
    DiscretePump,
    PressureReader,
    VacuumReader,
    VoltmeterReader,
    Manometer,
    Baraometer,
    Accumeter
}

/// <summary>
/// 已登记资源的引用：资源种类 + 资源标识。
/// </summary>
/// <param name="kind">资源种类。</param>
/// <param name="id">资源标识。</param>
public readonly struct ResourceRef(ResourceKind kind, Guid id)
{
    /// <summary>稳定文本形式 <c>{Kind}:{Id}</c>，例如 <c>DigitalInput:0f8fad5b-d9cb-469f-a165-70867728950e</c>。</summary>
    public override string ToString() => $"{kind}:{id:D}";
}
