/*
 * Defines the frozen start contexts handed to flow callbacks for production, alarm handling,
 * software startup and software shutdown, along with templates for modules, points and parameters,
 * and the geometry of slot maps. StationRunInput.FromFrozen checks a ProductionStartContext's run
 * kind and activation id. It then rebuilds the context's unit, capability, resource and
 * point-revision collections as fresh read-only copies, so later changes to the source collections
 * do not show through. Template methods build new configuration objects: CreateModule gives each
 * module a new Guid, deep-copies the part tree and seeds parameters from JSON defaults. SlotMapDef
 * maps a slot index to an axis position using origin, pitch, direction and optional per-slot
 * offsets.
 */
using System.Collections.ObjectModel;

namespace BRAVANIA.Plugin.SDK;

/// <summary>新生产运行回调的同源启动包。</summary>
public sealed record ProcessStart(
    ProcessRecipe Recipe,
    ProcessExecutionBinding Binding,
    IReadOnlyList<string> UnitIds)
{
    /// <summary>
    /// Declared outside the positional parameters, so the constructor never sets it; it stays
    /// Guid.Empty unless given in an object initializer, and a with-expression carries it over.
    /// </summary>
    public Guid ProcessVersionId { get; init; }
}

/// <summary>新生产运行回调的完整冻结上下文。</summary>
public sealed record ProductionStartContext(
    ProductionIdentitySnapshot Production,
    Guid ActivationId,
    string FlowBindingSnapshotId,
    Guid FlowId,
    ProcessStart ProcessStart)
{
    public bool TryGetPointRevision(Guid pointId, out Guid revisionId)
    {
        // Reads only the binding's frozen point-revision snapshot and returns false when the point
        // has no entry there.
        return ProcessStart.Binding.PointRevisionSnapshot.TryGetValue(pointId, out revisionId);
    }
}

/// <summary>报警最小处置回调的冻结启动上下文；与生产启动上下文分离。</summary>
public sealed class AlarmHandlingStartContext
{
    public AlarmHandlingStartContext(
        Guid incidentId,
        Guid alarmOccurrenceId,
        string alarmId,
        Guid projectId,
        string projectVersion,
        Guid flowId,
        Guid flowRunId,
        BRAVANIA.Equipment.Operation.CommandSource commandSource,
        IReadOnlyDictionary<string, string> inputs)
    {
        IncidentId = incidentId;
        AlarmOccurrenceId = alarmOccurrenceId;
        // Null strings become empty strings, so readers of AlarmId and ProjectVersion need no null
        // checks.
        AlarmId = alarmId ?? string.Empty;
        ProjectId = projectId;
        ProjectVersion = projectVersion ?? string.Empty;
        FlowId = flowId;
        FlowRunId = flowRunId;
        CommandSource = commandSource;
        // A null inputs map is replaced by a new empty dictionary, while a non-null map is stored
        // by reference as given.
        Inputs = inputs ?? new Dictionary<string, string>();
    }

    public Guid IncidentId { get; }
    public Guid AlarmOccurrenceId { get; }
    public string AlarmId { get; }
    public Guid ProjectId { get; }
    public string ProjectVersion { get; }
    public Guid FlowId { get; }
    public Guid FlowRunId { get; }
    public BRAVANIA.Equipment.Operation.CommandSource CommandSource { get; }
    public IReadOnlyDictionary<string, string> Inputs { get; }
}

/// <summary>下位机停止回调的冻结启动上下文；与生产启动上下文分离。</summary>
public sealed class SoftwareShutdownStartContext
{
    public SoftwareShutdownStartContext(SoftwareShutdownReason reason, DateTimeOffset requestedAtUtc, string detail)
    {
        Reason = reason;
        RequestedAtUtc = requestedAtUtc;
        // As in the alarm context, a null detail is stored as an empty string.
        Detail = detail ?? string.Empty;
    }

    public SoftwareShutdownReason Reason { get; }
    public DateTimeOffset RequestedAtUtc { get; }
    public string Detail { get; }
}

/// <summary>下位机启动回调的冻结启动上下文；与生产启动上下文分离。</summary>
public sealed record SoftwareStartupStartContext(DateTimeOffset RequestedAtUtc, string Detail);

/// <summary>动作运行结果。</summary>
public sealed record StateFlowRunResult(bool Success, string Message = "", string? Error = null)
{
    public static StateFlowRunResult Ok(string message = "") => new(true, message);
    /// <summary>
    /// The parameter order differs from the record: Fail(error, message) sets Message to message
    /// and Error to error, with Success false.
    /// </summary>
    public static StateFlowRunResult Fail(string error, string message = "") => new(false, message, error);
}

/// <summary>工站执行输入的冻结上下文。</summary>
public sealed class StationRunInput
{
    /// <summary>
    /// The constructor is private, so instances come only from ForManual, ForDebug and FromFrozen.
    /// </summary>
    private StationRunInput(
        ProductionRunKind origin,
        ProductionStartContext? production)
    {
        Origin = origin;
        Production = production;
    }

    public ProductionRunKind Origin { get; }
    /// <summary>
    /// Null for manual and debug inputs, so Units falls back to an empty list and PointRevisions is
    /// null.
    /// </summary>
    public ProductionStartContext? Production { get; }

    /// <summary>兼容旧代码的生产单元身份视图；无生产上下文时返回空集合。</summary>
    public IReadOnlyList<ProductionUnitIdentity> Units => Production?.Production.Units ?? Array.Empty<ProductionUnitIdentity>();

    /// <summary>按 PointId → PointRevisionId 的位置冻结结果；无则空。</summary>
    public IReadOnlyDictionary<Guid, Guid>? PointRevisions => Production?.ProcessStart.Binding.PointRevisionSnapshot;

    /// <summary>手动操作输入。</summary>
    public static StationRunInput ForManual() => new(ProductionRunKind.ManualProcess, null);
    /// <summary>
    /// Like ForManual, this carries no production context and is not validated.
    /// </summary>
    public static StationRunInput ForDebug() => new(ProductionRunKind.Debug, null);

    /// <summary>使用冻结上下文构造生产输入。</summary>
    public static StationRunInput FromFrozen(ProductionStartContext frozen)
    {
        ArgumentNullException.ThrowIfNull(frozen);
        // Rejects run-kind values that are not named members of the enum, such as an arbitrary
        // integer cast to ProductionRunKind.
        if (!Enum.IsDefined(frozen.Production.RunKind))
        {
            throw new InvalidOperationException("工站运行来源无效。");
        }
        // Only the Production kind must carry an activation id; other valid kinds may pass
        // Guid.Empty.
        if (frozen.Production.RunKind == ProductionRunKind.Production && frozen.ActivationId == Guid.Empty)
        {
            throw new InvalidOperationException("生产工站输入没有冻结的激活身份。");
        }
        // ToArray copies the unit list, so the station's view is detached from the caller's list
        // even though the unit objects themselves are shared.
        var production = frozen.Production with
        {
            Units = Array.AsReadOnly(frozen.Production.Units.ToArray())
        };
        // The resource map is re-keyed with StringComparer.Ordinal, making lookups case-sensitive
        // whatever comparer the source used; point revisions use the default Guid comparer.
        var binding = frozen.ProcessStart.Binding with
        {
            CapabilitySnapshot = Array.AsReadOnly(frozen.ProcessStart.Binding.CapabilitySnapshot.ToArray()),
            ResourceResolutionSnapshot = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>(
                frozen.ProcessStart.Binding.ResourceResolutionSnapshot,
                StringComparer.Ordinal)),
            PointRevisionSnapshot = new ReadOnlyDictionary<Guid, Guid>(new Dictionary<Guid, Guid>(
                frozen.ProcessStart.Binding.PointRevisionSnapshot))
        };
        // The rebuilt start points at the copied binding and a copied unit-id list, and the
        // with-expression keeps ProcessVersionId and Recipe unchanged.
        var start = frozen.ProcessStart with
        {
            Binding = binding,
            UnitIds = Array.AsReadOnly(frozen.ProcessStart.UnitIds.ToArray())
        };
        // Origin comes from the run kind already validated above, and the caller's frozen record
        // is left unmodified because with creates a new one.
        return new StationRunInput(production.RunKind, frozen with
        {
            Production = production,
            ProcessStart = start
        });
    }
}

/// <summary>EQP / State 共用的模组样板。</summary>
public sealed class EqpModuleTemplate
{
    public string TemplateId { get; init; } = string.Empty;

    public string DisplayName { get; init; } = string.Empty;

    public string Description { get; init; } = string.Empty;

    public string DefaultModuleKey { get; init; } = "Module";

    public string DefaultModuleName { get; init; } = "新模组";

    public IReadOnlyList<BRAVANIA.Equipment.Parts.PartDecl> Parts { get; init; } = Array.Empty<BRAVANIA.Equipment.Parts.PartDecl>();

    public IReadOnlyList<EqpPointTemplate> Points { get; init; } = Array.Empty<EqpPointTemplate>();

    public IReadOnlyList<EqpModuleParamTemplate> Parameters { get; init; } = Array.Empty<EqpModuleParamTemplate>();

    public BRAVANIA.Equipment.Cfg.ModuleOptions CreateModule()
    {
        // Every call produces a module with a new Guid, so two modules created from the same
        // template never share an Id.
        var module = new BRAVANIA.Equipment.Cfg.ModuleOptions
        {
            Id = Guid.NewGuid(),
            Key = DefaultModuleKey,
            Name = DefaultModuleName,
            TemplateId = TemplateId,
            Parts = CloneParts(Parts)
        };
        foreach (var parameter in Parameters)
        {
            // Parameters are written through the indexer, so if two templates share a key, the
            // later default overwrites the earlier one.
            module.Parameters[parameter.Key] = parameter.DefaultValue;
        }
        return module;
    }

    /// <summary>
    /// Recursively copies the whole part tree so that editing a created module does not change the
    /// template. Params are re-keyed case-insensitively, and source keys that differ only by case
    /// make the Dictionary constructor throw.
    /// </summary>
    private static System.Collections.Generic.List<BRAVANIA.Equipment.Parts.PartDecl> CloneParts(
        System.Collections.Generic.IEnumerable<BRAVANIA.Equipment.Parts.PartDecl> parts)
    {
        var clones = new System.Collections.Generic.List<BRAVANIA.Equipment.Parts.PartDecl>();
        foreach (var part in parts)
        {
            clones.Add(new BRAVANIA.Equipment.Parts.PartDecl
            {
                Id = part.Id,
                Type = part.Type,
                DisplayName = part.DisplayName,
                Params = new System.Collections.Generic.Dictionary<string, string>(
                    part.Params,
                    System.StringComparer.OrdinalIgnoreCase),
                Parts = CloneParts(part.Parts)
            });
        }
        return clones;
    }
}

/// <summary>
/// Blueprint for a point, with default motion values of 100 mm/s speed and 50 mm/s² acceleration
/// and deceleration.
/// </summary>
public sealed class EqpPointTemplate
{
    public string Name { get; init; } = string.Empty;

    public string Description { get; init; } = string.Empty;

    public BRAVANIA.Core.Models.PointCategory Category { get; init; }

    public bool Required { get; init; } = true;

    public double SpeedMmPerSec { get; init; } = 100.0;

    public double AccelerationMmPerSec2 { get; init; } = 50.0;

    public double DecelerationMmPerSec2 { get; init; } = 50.0;

    public BRAVANIA.Core.Models.PointItem CreatePoint()
    {
        // Only category, description and motion values reach the new point; Name and Required stay
        // on the template.
        return new BRAVANIA.Core.Models.PointItem
        {
            Category = Category,
            Description = Description,
            Speed = SpeedMmPerSec,
            Acceleration = AccelerationMmPerSec2,
            Deceleration = DecelerationMmPerSec2
        };
    }
}

public sealed class EqpModuleParamTemplate
{
    public string Key { get; init; } = string.Empty;

    public string DisplayName { get; init; } = string.Empty;

    public string Description { get; init; } = string.Empty;

    public string ValueType { get; init; } = "String";

    public string? Unit { get; init; }

    public bool Required { get; init; } = true;

    public System.Text.Json.JsonElement DefaultValue { get; init; }

    /// <summary>
    /// ValueType is the static type's name. For example, Create("Speed", "Speed", 12.5) gives
    /// "Double" and a JSON number 12.5, while an int? argument gives "Nullable`1".
    /// </summary>
    public static EqpModuleParamTemplate Create<T>(
        string key,
        string displayName,
        T defaultValue,
        string? unit = null,
        bool required = true,
        string description = "")
    {
        return new EqpModuleParamTemplate
        {
            Key = key,
            DisplayName = displayName,
            Description = description,
            ValueType = typeof(T).Name,
            Unit = unit,
            Required = required,
            DefaultValue = System.Text.Json.JsonSerializer.SerializeToElement(defaultValue)
        };
    }
}

/// <summary>操作模式变更事件。</summary>
public sealed class OperationModeChangedEvent : BRAVANIA.Core.Events.BRAVANIAEventBase
{
    public OperationModeChangedEvent(BRAVANIA.Equipment.Operation.OperationMode mode)
    {
        Mode = mode;
    }

    public BRAVANIA.Equipment.Operation.OperationMode Mode { get; }
}

/// <summary>槽位映射定义。</summary>
public sealed class SlotMapDef
{
    public Guid Id { get; set; }
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string AxisPath { get; set; } = string.Empty;
    public string AxisName { get; set; } = string.Empty;
    public double Origin { get; set; }
    public double Pitch { get; set; } = 1.0;
    public int Direction { get; set; } = 1;
    public int Count { get; set; }
    public int IndexBase { get; set; } = 1;
    public double VelocityMmPerSec { get; set; } = 10.0;
    public double AccelerationMmPerSec2 { get; set; } = 0.01;
    public double DecelerationMmPerSec2 { get; set; } = 0.01;
    public IReadOnlyList<double>? Offsets { get; set; }

    /// <summary>按 slot 主索引求理论绝对位置。</summary>
    public double PositionOf(int index)
    {
        // Zero and any positive value count as forward (+1); only negative values reverse the
        // axis.
        var dir = Direction >= 0 ? 1.0 : -1.0;
        // Worked example: with Origin 10, Pitch 2.5, IndexBase 1, Direction -1 and index 4, the
        // result is 10 + 3 × 2.5 × -1 = 2.5 before any offset.
        var value = Origin + (index - IndexBase) * Pitch * dir;
        if (Offsets is { Count: > 0 })
        {
            // Offsets are indexed from zero relative to IndexBase, so index 4 with base 1 adds
            // Offsets[3]. An index outside the offset list gets no correction, and PositionOf does
            // not call IsValidIndex.
            var off = index - IndexBase;
            if (off >= 0 && off < Offsets.Count)
            {
                value += Offsets[off];
            }
        }
        return value;
    }

    public bool IsValidIndex(int index)
    {
        // A Count of zero or less means the map has no bound and every index is valid; with
        // IndexBase 1 and Count 5, only 1 through 5 pass.
        return Count <= 0 || (index >= IndexBase && index <= IndexBase + Count - 1);
    }
}

/// <summary>槽位映射表。</summary>
public sealed class SlotMapCatalog
{
    public const int CurrentSchemaVersion = 1;
    /// <summary>
    /// A newly created catalog starts at CurrentSchemaVersion, and the setter lets a loaded catalog
    /// keep the version it was stored with.
    /// </summary>
    public int SchemaVersion { get; set; } = CurrentSchemaVersion;
    public List<SlotMapDef> Maps { get; set; } = new();
}
