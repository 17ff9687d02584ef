using BRAVANIA.Core.Hardware;

namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// 资源槽位：功能插件声明所需并发资源的编译期句柄（"宣报 → 绑定 → 报缺"）。
/// 槽位在装配期宣报（<see cref="Path"/> 设备树目录 + <see cref="Key"/> 资源键 + <see cref="Kind"/> 资源类型），
/// 装配协调器把资源注入 <see cref="Bind"/>；未配置的资源保持未绑定并由
/// <see cref="Require(string)"/> 报清具体缺绑位置与原因，绝不静默挂空。类型参数为底层对象模型的并发资源接口
/// （数字输出 / 数字输入 / 模拟输入 / 模拟输出 / 运动轴）。申报类型表见 <see cref="ResourceSlotKinds"/>，
/// 操作式类型化门面见 <see cref="ResourceSlotOperations"/>，统一创建与注入入口见 <see cref="ResourceSlots"/>。
/// </summary>
/// <typeparam name="T">槽位绑定的并发资源接口。</typeparam>
public sealed class ResourceSlot<T> : ISlotAccess
    where T : class
{
    /// <summary>绑定时登记的资源键；未绑定时为空字符串。由 <see cref="Bind"/> 写入。</summary>
    public string BoundResourceKey { get; private set; } = string.Empty;

    /// <summary>未绑定原因；未绑定时说明为何没有绑定。</summary>
    public string UnboundReason { get; private set; } = "未在绑定表中配置";

    /// <summary>构造资源槽位句柄。</summary>
    /// <param name="path">设备树目录路径。</param>
    /// <param name="key">资源键。</param>
    /// <param name="displayName">资源显示名。</param>
    /// <param name="kind">资源类型。</param>
    internal ResourceSlot(string path, string key, string displayName, HardwareResourceKeyKind kind)
    {
        // The constructor is internal. ResourceSlots.Create reaches it through reflection with
        // NonPublic binding flags.
        Path = path;
        Key = key;
        DisplayName = displayName;
        Kind = kind;
    }

    /// <summary>设备树目录路径。</summary>
    public string Path { get; }

    /// <summary>资源键。</summary>
    public string Key { get; }

    /// <summary>资源显示名。</summary>
    public string DisplayName { get; }

    /// <summary>资源类型。</summary>
    public HardwareResourceKeyKind Kind { get; }

    /// <summary>是否已绑定硬件或仿真。</summary>
    public bool IsBound { get; private set; }

    /// <summary>已注入的资源导航；只允许装配协调器的解包委托写入。</summary>
    internal object? Endpoint { get; set; }

    /// <summary>获取已绑定资源；未绑定时报清槽位路径与原因，便于装配期定位。</summary>
    /// <param name="action">正在执行的操作名称，用于报错定位。</param>
    /// <returns>已绑定的资源导航。</returns>
    /// <exception cref="InvalidOperationException">槽位未绑定或接线类型不匹配时抛出。</exception>
    public T Require(string action)
    {
        // Both checks are needed because Endpoint has an internal setter and can be changed
        // without updating IsBound.
        if (!IsBound || Endpoint is null)
        {
            throw new InvalidOperationException($"槽位 {Path} 未绑定（{UnboundReason}），无法{action}。");
        }

        // Bind accepts any object, so the interface type is only checked here. A bound slot with
        // the wrong endpoint type throws with its own message.
        return Endpoint as T ?? throw new InvalidOperationException($"槽位 {Path} 接线类型与操作 {action} 不匹配，无法执行。");
    }

    /// <summary>尝试获取已绑定资源；未绑定时返回 null。</summary>
    /// <returns>已绑定的资源导航，或 null。</returns>
    public T? TryGet()
    {
        // This ignores IsBound and also returns null for an endpoint of the wrong type, so null
        // does not always mean unbound.
        return Endpoint as T;
    }

    /// <summary>由装配协调器调用，把资源注入槽位。</summary>
    /// <param name="endpoint">资源导航。</param>
    /// <param name="resourceKey">绑定表中登记的资源键。</param>
    internal void Bind(object endpoint, string? resourceKey = null)
    {
        // Rebinding overwrites the previous endpoint and clears any recorded unbound reason. A
        // null resourceKey is stored as an empty string, and others are trimmed.
        Endpoint = endpoint;
        IsBound = true;
        UnboundReason = string.Empty;
        BoundResourceKey = resourceKey?.Trim() ?? string.Empty;
    }

    /// <summary>由解包失败的委托调用，记录未接线原因并清空残留导航。</summary>
    /// <param name="reason">未绑定原因。</param>
    internal void MarkUnbound(string reason)
    {
        // Clearing the endpoint ensures Require and TryGet cannot reach a resource left over from
        // an earlier binding.
        Endpoint = null;
        IsBound = false;
        UnboundReason = reason;
        BoundResourceKey = string.Empty;
    }

    /// <summary>
    /// ISlotAccess 装配访问：转发 <see cref="Bind(object, string?)"/>，
    /// 让装配协调器不知道泛型参数也能注入导航。
    /// </summary>
    void ISlotAccess.Bind(object endpoint, string resourceKey) => Bind(endpoint, resourceKey);

    /// <summary>ISlotAccess 装配访问：转发 <see cref="MarkUnbound"/> 记录未接线原因。</summary>
    /// <param name="reason">未绑定原因。</param>
    void ISlotAccess.MarkUnbound(string reason) => MarkUnbound(reason);
}
