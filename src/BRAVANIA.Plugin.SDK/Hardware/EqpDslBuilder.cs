/*
 * Nested builders turn a chain of lambdas into an EquipmentOptions tree. EqpDslBuilder adds
 * stations, each StationDslBuilder adds modules with derived ids, and ModuleDslBuilder and
 * PartDslBuilder fill a module with parts, components, resources, a template id and parameters.
 * Every builder writes straight into the options object it wraps. Each configure callback runs
 * before its new node is added to the parent list, so a callback that throws leaves that node out.
 * Build returns the same EquipmentOptions instance that the calls have been filling.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BRAVANIA.Core.Hardware;
using BRAVANIA.Equipment.Cfg;
using BRAVANIA.Equipment.Parts;

namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>
/// 机台声明式 DSL 构建器。
/// 插件开发者通过 <c>With.EqpDsl</c> 链式配置机台结构，无需手写 Config 类。
/// </summary>
public sealed class EqpDslBuilder
{
    private readonly MachineHardwareDef _hardware;
    private readonly EquipmentOptions _options;

    internal EqpDslBuilder(MachineHardwareDef hardware, string name, string? description)
    {
        _hardware = hardware ?? throw new ArgumentNullException(nameof(hardware));
        _options = new EquipmentOptions { Name = name, Description = description };
    }

    /// <summary>创建声明式机台构建器。</summary>
    public static EqpDslBuilder Create(MachineHardwareDef hardware, string name, string? description = null)
        => new(hardware, name, description);

    /// <summary>声明一个工位。</summary>
    public EqpDslBuilder Station(string key, string name, Action<StationDslBuilder> configure)
    {
        ArgumentNullException.ThrowIfNull(configure);
        var station = new StationOptions { Key = key, Name = name };
        configure(new StationDslBuilder(_hardware, station));
        _options.Stations.Add(station);
        return this;
    }

    /// <summary>取得已声明的机台配置。</summary>
    public EquipmentOptions Build() => _options;
}

/// <summary>工位级声明式 DSL 构建器。</summary>
public sealed class StationDslBuilder
{
    private readonly MachineHardwareDef _hardware;
    private readonly StationOptions _station;

    internal StationDslBuilder(MachineHardwareDef hardware, StationOptions station)
    {
        _hardware = hardware;
        _station = station;
    }

    /// <summary>声明一个模块。Id 由机器、工位和模块名确定性派生，避免首次启动和再次生成时产生不同 GUID。</summary>
    public StationDslBuilder Module(string name, Action<ModuleDslBuilder> configure)
        => Module(name, name, configure);

    /// <summary>声明一个稳定 key 的模块。拆分大模块或重命名类名时，可通过 key 保留插件状态。</summary>
    public StationDslBuilder Module(string key, string name, Action<ModuleDslBuilder> configure)
    {
        ArgumentNullException.ThrowIfNull(configure);
        // The seed joins the trimmed machine id, station key and module key, so the same three
        // values always give the same Id. Surrounding spaces do not change the result, but letter
        // case does. With the name-only overload the name is the key, so renaming the module
        // changes its Id.
        var seed = $"{_hardware.MachineId.Trim()}|{_station.Key.Trim()}|{key.Trim()}";
        // MD5 yields exactly 16 bytes, the size the Guid byte-array constructor requires, so the
        // hash maps directly to a Guid.
        var moduleId = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(seed)));
        var module = new ModuleOptions { Id = moduleId, Key = key, Name = name };
        configure(new ModuleDslBuilder(module));
        _station.Modules.Add(module);
        return this;
    }
}

/// <summary>模块级声明式 DSL 构建器，负责声明端口与可选资源。</summary>
public sealed class ModuleDslBuilder
{
    private readonly ModuleOptions _module;

    internal ModuleDslBuilder(ModuleOptions module) => _module = module;

    /// <summary>声明一个框架内置端口类型 backing record 字段。</summary>
    public ModuleDslBuilder Part(string id, string type, string? displayName = null, Action<PartDslBuilder>? configure = null)
    {
        var part = new PartDecl { Id = id, Type = type, DisplayName = displayName };
        configure?.Invoke(new PartDslBuilder(part));
        _module.Parts.Add(part);
        return this;
    }

    /// <summary>声明一个硬件组件；type 取 <see cref="EqpComponentTypes"/> 中的组件类型键。</summary>
    public ModuleDslBuilder Component(string name, string type, Action<ComponentDslBuilder>? configure = null)
    {
        var component = new ComponentOptions { Name = name, Type = type };
        configure?.Invoke(new ComponentDslBuilder(component));
        _module.Components.Add(component);
        return this;
    }

    /// <summary>按点分路径声明一个子部件，例如 path "bumper.slide.up" 将 up 挂到 slide 之下。</summary>
    public ModuleDslBuilder PartPath(string path, string type, string? displayName = null, Action<PartDslBuilder>? configure = null)
    {
        // Segments are trimmed and empty ones are dropped, so " bumper..slide . up " becomes
        // bumper, slide, up, while a null or dot-only path ends up with no segments.
        var segments = (path ?? string.Empty).Split('.', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        if (segments.Length == 0)
        {
            throw new ArgumentException("部件路径不能为空。", nameof(path));
        }
        if (segments.Length == 1)
        {
            return Part(segments[0], type, displayName, configure);
        }

        var parentCollection = _module.Parts;
        // Each step looks up the next segment among the current parent's children, ignoring case.
        // For bumper.slide.up it finds bumper in the module's parts, then slide under bumper, and
        // up is added under slide. SingleOrDefault also throws if two siblings differ only in
        // case.
        for (var index = 0; index < segments.Length - 1; index++)
        {
            var parent = parentCollection.SingleOrDefault(part => string.Equals(part.Id, segments[index], StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException($"父部件 '{string.Join('.', segments.Take(index + 1))}' 尚未声明。");
            parentCollection = parent.Parts;
        }

        var leaf = new PartDecl { Id = segments[^1], Type = type, DisplayName = displayName };
        configure?.Invoke(new PartDslBuilder(leaf));
        parentCollection.Add(leaf);
        return this;
    }

    /// <summary>声明模块需要的可选机台资源；后续对应 Slot 满足类型要求时才绑定。</summary>
    public ModuleDslBuilder Resources(params HardwareResourceRef[] resources)
    {
        // The list is replaced, not appended, so a second call discards the first. Null entries
        // and blank keys are dropped, and among entries with the same kind and the same key
        // (ignoring case) only the first is kept.
        _module.HardwareResources = resources
            .Where(resource => resource is not null && !string.IsNullOrWhiteSpace(resource.Key))
            .DistinctBy(resource => (resource.Kind, resource.Key), HardwareResourceRefComparer.Instance)
            .ToList();
        return this;
    }

    /// <summary>声明插件模块继承或复用的模板。</summary>
    public ModuleDslBuilder Template(string templateId)
    {
        _module.TemplateId = templateId ?? string.Empty;
        return this;
    }

    /// <summary>声明一个模块参数。</summary>
    public ModuleDslBuilder Parameter<T>(string key, T value)
    {
        // A blank key is ignored without error; a repeated key overwrites the earlier value, which
        // is stored as a JsonElement serialized from T.
        if (!string.IsNullOrWhiteSpace(key))
        {
            _module.Parameters[key] = System.Text.Json.JsonSerializer.SerializeToElement(value);
        }

        return this;
    }

    /// <summary>
    /// Compares the kind exactly and the key ignoring case, with a hash built on the same rules so
    /// that equal pairs hash alike.
    /// </summary>
    private sealed class HardwareResourceRefComparer : IEqualityComparer<(HardwareResourceKeyKind Kind, string Key)>
    {
        public static HardwareResourceRefComparer Instance { get; } = new();

        public bool Equals((HardwareResourceKeyKind Kind, string Key) x, (HardwareResourceKeyKind Kind, string Key) y)
            => x.Kind == y.Kind && string.Equals(x.Key, y.Key, StringComparison.OrdinalIgnoreCase);

        public int GetHashCode((HardwareResourceKeyKind Kind, string Key) obj)
            => HashCode.Combine(obj.Kind, StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Key));
    }
}

/// <summary>端口级声明式 DSL 构建器。</summary>
public sealed class PartDslBuilder
{
    private readonly PartDecl _part;

    internal PartDslBuilder(PartDecl part) => _part = part;

    /// <summary>声明子部件，用于 manipulator / gripper 等多件组合。</summary>
    public PartDslBuilder Part(string id, string type, string? displayName = null, Action<PartDslBuilder>? configure = null)
    {
        var part = new PartDecl { Id = id, Type = type, DisplayName = displayName };
        configure?.Invoke(new PartDslBuilder(part));
        _part.Parts.Add(part);
        return this;
    }

    /// <summary>声明部件参数。</summary>
    public PartDslBuilder Parameter(string key, string value)
    {
        // As with module parameters, a blank key is skipped, and a null value is stored as an
        // empty string.
        if (!string.IsNullOrWhiteSpace(key))
        {
            _part.Params[key] = value ?? string.Empty;
        }

        return this;
    }
}
