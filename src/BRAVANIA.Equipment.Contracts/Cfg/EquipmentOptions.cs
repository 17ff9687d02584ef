/*
 * Configuration model for equipment: stations hold modules, and each module lists parameters,
 * parts, hardware resource references and components, alongside overrides that bind equipment
 * states to flows. The migration pass re-derives each resource's kind from its key with
 * HardwareResourceKeys.TryParse. It covers module resource lists first, then every port from
 * EnumeratePorts. Where parsing succeeds and the kind differs, the reference is replaced with a
 * new record. Keys that fail to parse, and entries that already agree, are left untouched.
 */
using BRAVANIA.Core.Hardware;
using BRAVANIA.Core.Cfg;
using BRAVANIA.Equipment.Capabilities;
using BRAVANIA.Equipment.Parts;
using BRAVANIA.Equipment.States;
using BRAVANIA.Plugin.SDK;
using BRAVANIA.Plugin.SDK.Behavior;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BRAVANIA.Equipment.Cfg;

/// <summary>
/// An immutable record compared by value, so a corrected kind means replacing the instance rather
/// than editing it.
/// </summary>
public sealed record HardwareResourceRef(HardwareResourceKeyKind Kind, string Key);

/// <summary>
/// 设备级状态机绑定覆写配置。
/// </summary>
[CfgPath("MachineBehavior")]
public sealed class MachineBehaviorOptions
{
    public List<StateFlowBindingOverrideOptions> Overrides { get; set; } = [];
}

public sealed class StateFlowBindingOverrideOptions
{
    public EquipmentState State { get; set; }

    public Guid ProjectId { get; set; }

    public string ProjectVersion { get; set; } = string.Empty;

    public Guid FlowId { get; set; }

    public StateFlowChannel Channel { get; set; }

    public string? CodeHandlerKey { get; set; }

    /// <summary>
    /// An override counts as required unless the configuration says otherwise.
    /// </summary>
    public bool Required { get; set; } = true;

    public StateFlowBindingSource Source { get; set; } =
        StateFlowBindingSource.ProjectOverride;
}

public sealed class ModuleOptions
{
    public string? TemplateId { get; set; }

    public Guid Id { get; set; } = Guid.Empty;

    public string Key { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public Dictionary<string, JsonElement> Parameters { get; set; } = [];

    public List<PartDecl> Parts { get; set; } = [];

    public List<HardwareResourceRef> HardwareResources { get; set; } = [];

    public List<ComponentOptions> Components { get; set; } = [];
}

public sealed class StationOptions
{
    public string Key { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public List<ModuleOptions> Modules { get; set; } = [];
}

/// <summary>
/// 老 <c>EquipmentOptions</c> JSON 中缺失 <c>"Kind"</c> 的资源引用会按 POCO 默认值视为 <see cref="HardwareResourceKeyKind.Motion"/>，
/// 但 key 实际可能是非 Motion 类型的 "{padName}.{logical}"。这一步在读完配置后扫描所有
/// Hardware.Resources / parts-ports.Resource，把 kind 与 key 推导结果比对，不一致时强制为推导值——
/// 基于 key 的推导不依赖 kind，是认可的唯一兜底路径。
/// </summary>
public static class ResourceKindMigration
{
    /// <summary>返回迁移的资源引用数量。</summary>
    public static int TranslateLegacyResourceKinds(EquipmentOptions options)
    {
        var translated = 0;

        // Flattens the modules of every station into one sequence; a station with no modules adds
        // nothing.
        foreach (var module in options.Stations.SelectMany(station => station.Modules))
        {
            translated += TranslateList(module.HardwareResources);
        }

        // Ports are handled inline because, unlike module lists, a port carries both the reference
        // and an expected kind.
        foreach (var (_, port) in options.EnumeratePorts())
        {
            if (port.Resource is null)
            {
                continue;
            }

            // A key that cannot be parsed keeps its configured kind, since there is nothing to
            // derive from it.
            if (!HardwareResourceKeys.TryParse(port.Resource.Key, out var info))
            {
                continue;
            }

            if (info.Kind == port.Resource.Kind)
            {
                continue;
            }

            port.Resource = new HardwareResourceRef(info.Kind, port.Resource.Key);
            // ExpectedKind is updated together with Resource, so both carry the derived kind.
            port.ExpectedKind = info.Kind;
            translated++;
        }

        // The total counts both passes; for example, one corrected module reference plus one
        // corrected port gives 2.
        return translated;

        // Replaces mismatched entries in place and returns how many it changed; null entries are
        // skipped.
        static int TranslateList(List<HardwareResourceRef> refs)
        {
            var count = 0;
            // Using an index loop lets entries be replaced during the walk; assigning through the
            // indexer inside a foreach over a List would make the enumerator throw on its next
            // step.
            for (var i = 0; i < refs.Count; i++)
            {
                var resource = refs[i];
                if (resource is null)
                {
                    continue;
                }

                if (!HardwareResourceKeys.TryParse(resource.Key, out var info))
                {
                    continue;
                }

                if (info.Kind == resource.Kind)
                {
                    continue;
                }

                // Only the kind changes, to the parsed one, and the original key text is kept as
                // it was.
                refs[i] = new HardwareResourceRef(info.Kind, resource.Key);
                count++;
            }

            return count;
        }
    }
}
