/*
 * Port<TKind> is a named, typed placeholder whose hardware endpoint is attached later. Binding
 * code reaches it through IPortAccess or ISlotAccess, and Bind and MarkUnbound keep Endpoint,
 * IsBound, UnboundReason and BoundResourceKey in step. RequireEndpoint is the gate through which
 * the PortOperations extensions cast the stored object to the hardware interface they need. So an
 * operation works only after Bind has run, and after MarkUnbound it fails again with the recorded
 * reason. OptionalPortAttribute has no logic of its own and only marks properties.
 */
using BRAVANIA.Core.Hardware;
using BRAVANIA.Equipment.Cfg;
using BRAVANIA.Motion.Abstractions;

namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// 可由框架或静态分析识别的“可选端口”标记。
/// 正常端口缺失绑定时应当阻止生成清单；标记后允许进入未绑定诊断，并由行为项跳过需要它的功能。
/// </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public sealed class OptionalPortAttribute : Attribute;

/// <summary>
/// 已命名但尚未绑定具体硬件的端口。端口类型由泛型 <typeparamref name="TKind"/> 携带，
/// 机台绑定时必须匹配对应的机台资源类型。
/// </summary>
public sealed class Port<TKind> : IPortAccess, ISlotAccess where TKind : IEndpointKind
{
    /// <summary>未绑定时的默认原因。</summary>
    public string UnboundReason { get; private set; } = "未在绑定表中配置";

    /// <summary>所绑定的资源键。由绑定队列在随机访问模型中引用硬件 endpoint。</summary>
    public string BoundResourceKey { get; private set; } = string.Empty;

    /// <summary>
    /// 创建一个端口。
    /// </summary>
    /// <param name="path">在模块实现中的唯一点分路径，例如 carrier.up。</param>
    /// <param name="key">机台配置中引用该端口的绑定键。</param>
    /// <param name="displayName">展示名。</param>
    internal Port(string path, string key, string displayName)
    {
        Path = path;
        Key = key;
        DisplayName = displayName;
    }

    /// <summary>点分端口路径。</summary>
    public string Path { get; }

    /// <summary>机台配置中的稳定引用键。</summary>
    public string Key { get; }

    /// <summary>用于界面和诊断的展示名。</summary>
    public string DisplayName { get; }

    /// <summary>标记端口是否已经被机台配置绑定。</summary>
    public bool IsBound { get; private set; }

    /// <summary>存储具体硬件端点；外部调用统一通过类型匹配的扩展方法访问。</summary>
    internal object? Endpoint { get; set; }

    /// <summary>绑定到具体硬件端点。调用方必须已通过类型解析器校验过端点类型与端口意图。</summary>
    internal void Bind(object endpoint, string? resourceKey = null)
    {
        Endpoint = endpoint;
        IsBound = true;
        UnboundReason = string.Empty;
        // Null and whitespace-only keys both end up as an empty key, and a key such as " io.x1 "
        // is stored as "io.x1".
        BoundResourceKey = resourceKey?.Trim() ?? string.Empty;
    }

    /// <summary>将端口标记为未绑定并登记原因，供配置检查与控制界面说明。</summary>
    internal void MarkUnbound(string reason)
    {
        Endpoint = null;
        IsBound = false;
        UnboundReason = reason;
        BoundResourceKey = string.Empty;
    }

    /// <summary>取得端点并执行类型守卫；端口未绑定或类型不匹配时拒绝执行。</summary>
    internal T RequireEndpoint<T>(string operation) where T : class
    {
        // Both values are checked because Endpoint and IsBound are separate properties; the
        // unbound message includes UnboundReason so diagnostics show why the port has no hardware.
        if (!IsBound || Endpoint is null)
        {
            throw new InvalidOperationException($"端口 {Path} 未绑定（{UnboundReason}），无法执行 {operation}。");
        }

        // A bound endpoint that does not implement T, such as a digital input object reached by an
        // output operation, is rejected here with a readable message instead of a cast error.
        if (Endpoint is not T typed)
        {
            throw new InvalidOperationException($"端口 {Path} 接线类型与操作 {operation} 不匹配，无法执行。");
        }

        return typed;
    }

    /// <summary>
    /// Binding through IPortAccess passes no resource key, so BoundResourceKey is reset to empty
    /// even if an earlier slot binding had set one.
    /// </summary>
    void IPortAccess.Bind(object endpoint) => Bind(endpoint);

    void ISlotAccess.Bind(object endpoint, string resourceKey) => Bind(endpoint, resourceKey);

    void IPortAccess.MarkUnbound(string reason) => MarkUnbound(reason);

    /// <summary>
    /// Only Do, Di, Ai and Ao have their own mapping; any other TKind falls back to DigitalInput.
    /// </summary>
    HardwareResourceKeyKind ISlotAccess.Kind => typeof(TKind) switch
    {
        var type when type == typeof(Do) => HardwareResourceKeyKind.DigitalOutput,
        var type when type == typeof(Di) => HardwareResourceKeyKind.DigitalInput,
        var type when type == typeof(Ai) => HardwareResourceKeyKind.AnalogInput,
        var type when type == typeof(Ao) => HardwareResourceKeyKind.AnalogOutput,
        _ => HardwareResourceKeyKind.DigitalInput,
    };

    void ISlotAccess.MarkUnbound(string reason) => MarkUnbound(reason);
}

/// <summary>
/// 声明式端口反射与绑定的内部访问接口。
/// 它只关心路径、绑定状态与绑定动作，不暴露 IO 操作，直到 <c>Port&lt;TKind&gt;</c> 完成类型匹配绑定。
/// </summary>
internal interface IPortAccess
{
    /// <summary>端口在模块内部的点分路径。</summary>
    string Path { get; }
    /// <summary>机台配置中的稳定引用键。</summary>
    string Key { get; }
    /// <summary>是否已经绑定到具体硬件端点。</summary>
    bool IsBound { get; }
    /// <summary>未绑定原因，配置恢复与诊断时回显。</summary>
    string UnboundReason { get; }
    /// <summary>将端点绑定到端口并校验类型；类型不匹配必须由解析器拒绝。</summary>
    void Bind(object endpoint);
    /// <summary>将端口标记为未绑定并给出原因。</summary>
    void MarkUnbound(string reason);
}
