/*
 * Registers part types by key and builds a new running PartTree from an equipment configuration.
 * Build first retires the previous tree, then maps each declaration to its path. It creates parts
 * recursively through the registered CLR types, fills their identity, parameters and ports, and
 * binds resource handles. Finally it prepares the tree's resources and keeps the tree for the next
 * rebuild. Configuration and binding errors do not abort the build; they mark the affected part
 * Failed, so the error surfaces when that part is initialized or commanded.
 */
using System.Reflection;
using BRAVANIA.Core.Hardware;
using BRAVANIA.Equipment.Cfg;

namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// Links a configuration type key to the CLR type instantiated for it and to the display name used
/// when a declaration gives none.
/// </summary>
public sealed record PartTypeDescriptor(string TypeKey, Type ClrType, string DisplayName);

/// <summary>
/// 部件类型目录：登记部件类型，并由设备配置构建运行设备树（创建部件 → 装配端口与资源槽位 → 准备资源）。
/// 目录保存最近一次构建的设备树；再次构建前先使其退出运行。
/// </summary>
public sealed class PartTypeCatalog
{
    private readonly Dictionary<string, PartTypeDescriptor> _types = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// The last built tree, kept so the next Build can retire it.
    /// </summary>
    private PartTree? _tree;

    /// <summary>登记部件类型；类型键忽略大小写，重复登记抛出。</summary>
    public void Register(PartTypeDescriptor descriptor)
    {
        ArgumentNullException.ThrowIfNull(descriptor);
        if (!_types.TryAdd(descriptor.TypeKey, descriptor))
            throw new InvalidOperationException($"部件类型 {descriptor.TypeKey} 已登记。");
    }

    /// <summary>
    /// 由设备配置构建运行设备树并准备硬件资源表与通信服务。
    /// 已有设备树时先使其退出运行；其存在在途命令时抛出，旧树保持运行。
    /// </summary>
    public PartTree Build(
        EquipmentOptions equipment,
        BRAVANIA.Motion.Abstractions.IHardwareHandleTable hardware,
        BRAVANIA.Core.Abstractions.ICommService communication,
        Maintenance.IHardwareUsageRecorder? usageRecorder = null)
    {
        ArgumentNullException.ThrowIfNull(equipment);
        ArgumentNullException.ThrowIfNull(hardware);
        ArgumentNullException.ThrowIfNull(communication);
        // Retire runs before anything new is built; if it throws, Build stops and the old tree
        // remains current.
        _tree?.Retire();

        // PartDecl does not override Equals, so each declaration is keyed by object identity.
        // Create then looks up each part's path by its declaration.
        var paths = equipment.EnumerateParts()
            .ToDictionary(part => part.Declaration, part => part.Path);
        var roots = new List<PartBase>();
        // Only parts declared under a station's modules become roots, and each carries its station
        // key down to its descendants.
        foreach (var station in equipment.Stations)
            foreach (var module in station.Modules)
                foreach (var declaration in module.Parts)
                    roots.Add(Create(declaration, null, station.Key));

        var tree = new PartTree(roots);
        tree.PrepareResources(hardware, communication);
        _tree = tree;
        return tree;

        PartBase Create(PartDecl declaration, PartBase? parent, string stationKey)
        {
            // Type keys are matched ignoring case.
            if (!_types.TryGetValue(declaration.Type, out var descriptor))
                throw new InvalidOperationException($"部件 {declaration.Id} 的类型 {declaration.Type} 未登记。");
            // nonPublic: true lets part types use a non-public parameterless constructor.
            var part = (PartBase)Activator.CreateInstance(descriptor.ClrType, nonPublic: true)!;
            part.Key = declaration.Id;
            part.Path = paths[declaration];
            part.DisplayName = string.IsNullOrWhiteSpace(declaration.DisplayName) ? descriptor.DisplayName : declaration.DisplayName;
            // The parameters are copied, so the part does not share the declaration's dictionary,
            // and the copy ignores case.
            part.Params = new Dictionary<string, string>(declaration.Params, StringComparer.OrdinalIgnoreCase);
            part.Parent = parent;
            part.OwningStationKey = stationKey;
            part.UsageRecorder = usageRecorder;
            // Duplicate ports do not stop the build; the part is marked Failed with the message
            // instead.
            try { part.SetPortConfiguration(declaration.Ports); }
            catch (InvalidOperationException ex) { part.SetConfigurationFailure(ex.Message); }
            // Runs even after a port failure, so every handle property is still set.
            AssembleResources(part, declaration.Ports, hardware);
            // Children are created depth-first with the same station key and this part as their
            // parent.
            part.Children = declaration.Parts.Select(child => Create(child, part, stationKey)).ToArray();
            return part;
        }
    }

    /// <summary>
    /// 装配协调器（宣报 → 绑定 → 报缺）：为部件的每个可写 <see cref="ResourceSlot{T}"/> / <see cref="Port{TKind}"/>
    /// 属性创建句柄，按同名端口配置从硬件资源表绑定；缺绑的必需端口使部件配置失败。
    /// </summary>
    private static void AssembleResources(
        PartBase part,
        IReadOnlyList<PartPortConfiguration> ports,
        BRAVANIA.Motion.Abstractions.IHardwareHandleTable hardware)
    {
        // Only public instance properties are scanned, and of those only writable ResourceSlot<T>
        // or Port<T> properties take part.
        foreach (var property in part.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            var type = property.PropertyType;
            if (!property.CanWrite || !type.IsGenericType) continue;
            var definition = type.GetGenericTypeDefinition();
            if (definition != typeof(ResourceSlot<>) && definition != typeof(Port<>)) continue;

            // For part path P and a property named Clamp, the handle path is "P.Clamp".
            var path = part.Path + "." + property.Name;
            // ResourceSlot handles come from the ResourceSlots factory for the element type. Port
            // handles come from a non-public constructor taking the path and the property name
            // twice.
            var handle = definition == typeof(ResourceSlot<>)
                ? ResourceSlots.Create(type.GetGenericArguments()[0], path, property.Name, property.Name)
                : Activator.CreateInstance(type, BindingFlags.NonPublic | BindingFlags.Instance, binder: null,
                    args: [path, property.Name, property.Name], culture: null)!;
            property.SetValue(part, handle);

            var access = (ISlotAccess)handle;
            // The first port configuration whose key equals the property name, ignoring case, is
            // used.
            var reason = Bind(access, ports.FirstOrDefault(port =>
                string.Equals(port.Key, property.Name, StringComparison.OrdinalIgnoreCase)), hardware);
            if (reason is null) continue;
            access.MarkUnbound(reason);
            // Only Port properties without OptionalPortAttribute fail the part; unbound slots and
            // optional ports are just marked unbound. The Failed check keeps the first failure
            // message.
            if (definition == typeof(Port<>) && property.GetCustomAttribute<OptionalPortAttribute>() is null
                && part.InitializationState != PartInitializationState.Failed)
                part.SetConfigurationFailure($"部件 {part.Path} 的必需端口 {property.Name} 未绑定：{reason}");
        }
    }

    /// <summary>绑定一个句柄；返回未绑定原因，绑定成功时返回 null。</summary>
    private static string? Bind(
        ISlotAccess access,
        PartPortConfiguration? port,
        BRAVANIA.Motion.Abstractions.IHardwareHandleTable hardware)
    {
        // Checks run in order: no port entry, then no resource (using the configured reason if
        // there is one), then a kind mismatch, then lookup failure.
        if (port is null) return "未在绑定表中配置";
        var resource = port.Resource;
        if (resource is null)
            return string.IsNullOrWhiteSpace(port.UnboundReason) ? "绑定表中未配置资源" : port.UnboundReason;
        if (resource.Kind != access.Kind)
            return $"资源 {resource.Key} 的类型 {resource.Kind} 与 {access.Kind} 不匹配";
        try
        {
            // Only the four digital and analog kinds resolve through the table. Any other kind
            // throws inside the try and comes back as a reason.
            object endpoint = resource.Kind switch
            {
                HardwareResourceKeyKind.DigitalInput => hardware.Di(resource.Key),
                HardwareResourceKeyKind.DigitalOutput => hardware.Do(resource.Key),
                HardwareResourceKeyKind.AnalogInput => hardware.Ai(resource.Key),
                HardwareResourceKeyKind.AnalogOutput => hardware.Ao(resource.Key),
                _ => throw new InvalidOperationException("运动资源不经硬件资源表绑定"),
            };
            access.Bind(endpoint, resource.Key);
            return null;
        }
        catch (Exception ex)
        {
            // Every lookup exception is turned into a reason string, so nothing escapes Bind.
            return $"资源 {resource.Key} 解析失败：{ex.Message}";
        }
    }
}
