/*
 * Declares a read-only catalog of equipment modules, their hardware slots and their functional
 * slots as flat records. It also declares try-style lookups that map module keys to ids and
 * resource references to axis numbers, IO points or TCP names.
 */
using System;
using System.Collections.Generic;

using BRAVANIA.Core.Resources;
using BRAVANIA.Equipment.Cfg;

namespace BRAVANIA.Equipment.Abstractions;

public sealed record EqpModuleCatalogItem(Guid ModuleId, string ModuleKey, string Name);
/// <summary>
/// Each slot item repeats its module's id, key and name, so a list entry can be used without a
/// separate module lookup.
/// </summary>
public sealed record EqpHwSlotCatalogItem(Guid SlotId, Guid ModuleId, string ModuleKey, string ModuleName, string ComponentName, string SlotKey, string SlotName, HardwareSlotKind Kind, string BoundValue);
public sealed record EqpFunctionalSlotCatalogItem(Guid SlotId, Guid ModuleId, string ModuleKey, string ModuleName, string ComponentName, string SlotKey, string SlotName, ResourceKind Kind, string ModelId);

public interface IEquipmentCatalog
{
    IReadOnlyList<EqpModuleCatalogItem> Modules { get; }
    /// <summary>
    /// These two lookups run in opposite directions, key to id and id to key, and follow the try
    /// pattern of returning false on failure.
    /// </summary>
    bool TryResolveModule(string moduleKey, out Guid moduleId);
    bool TryGetModuleKey(Guid moduleId, out string? moduleKey);
    IReadOnlyList<EqpHwSlotCatalogItem> HardwareSlots { get; }
    IReadOnlyList<EqpFunctionalSlotCatalogItem> FunctionalSlots { get; }

    // ---- 资源引用求解（只读）----

    /// <summary>解析轴资源引用为轴号；失败返回 false。</summary>
    bool TryResolveAxis(in ResourceRef axisRef, out int axisNumber);

    /// <summary>解析 IO 资源引用为 IO 点号；失败返回 false。</summary>
    bool TryResolveIo(in ResourceRef ioRef, out int point);

    /// <summary>解析 TCP 资源引用为模块实例名；失败返回 false。</summary>
    bool TryResolveTcp(in ResourceRef tcpRef, out string tcpName);
}
