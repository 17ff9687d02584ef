using BRAVANIA.Core.Hardware;

namespace BRAVANIA.Equipment.Parts;

/// <summary>资源槽位的类型擦除装配访问接口，供编目与注入路径在不知道泛型参数时操作槽位。</summary>
internal interface ISlotAccess
{
    /// <summary>设备树目录路径。</summary>
    string Path { get; }

    /// <summary>资源键。</summary>
    string Key { get; }

    /// <summary>是否已绑定。</summary>
    bool IsBound { get; }

    /// <summary>未绑定原因。</summary>
    string UnboundReason { get; }

    /// <summary>资源类型。</summary>
    HardwareResourceKeyKind Kind { get; }

    /// <summary>绑定时登记的资源键。</summary>
    string BoundResourceKey { get; }

    /// <summary>注入资源导航。</summary>
    /// <param name="endpoint">资源导航。</param>
    /// <param name="resourceKey">绑定表中登记的资源键。</param>
    void Bind(object endpoint, string resourceKey);

    /// <summary>记录未接线原因。</summary>
    /// <param name="reason">未绑定原因。</param>
    void MarkUnbound(string reason);
}
