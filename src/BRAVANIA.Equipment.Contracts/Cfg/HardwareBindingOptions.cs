using System.Collections.Generic;
using BRAVANIA.Core.Cfg;
using BRAVANIA.Core.Hardware;

namespace BRAVANIA.Equipment.Cfg;

/// <summary>
/// 硬件设备绑定清单。
/// </summary>
[CfgPath("HardwareBinding")]
public sealed class HardwareBindingOptions
{
    /// <summary>绑定条目列表。</summary>
    public List<BindingEntry> Bindings { get; set; } = new();
}

/// <summary>
/// 单条硬件绑定（含硬件资源或未绑定说明）。
/// </summary>
public sealed class BindingEntry
{
    /// <summary>设备绑定树路径。</summary>
    public string Path { get; set; } = string.Empty;

    /// <summary>绑定到的类型化硬件资源。</summary>
    public HardwareResourceRef? Resource { get; set; }

    /// <summary>未绑定的原因说明。</summary>
    public string? UnboundReason { get; set; }

    /// <summary>期望的硬件资源类型。</summary>
    public HardwareResourceKeyKind? ExpectedKind { get; set; }
}
