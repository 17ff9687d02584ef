/*
 * Previews and applies an import of offline engineering data from a file, limited to a bit-flag
 * scope. CreatePreview is synchronous and returns the current and imported counts, diagnostics and
 * a CanApply flag. ApplyAsync returns the applied counts, a success flag and diagnostics. Both
 * results carry the machine type id and the scope, and one stats class holds every per-category
 * count.
 */
namespace BRAVANIA.Equipment.Abstractions;

public interface IOfflineImportService
{
    OfflineEngineeringImportPreview CreatePreview(string filePath, OfflineEngineeringImportScope scope);
    Task<OfflineEngineeringImportResult> ApplyAsync(
        string filePath,
        OfflineEngineeringImportScope scope,
        CancellationToken cancellationToken = default);
}

/// <summary>
/// The flags combine: BoardResources|MonitorRules is 1|4 = 5, and All is 1|2|4 = 7. None (0)
/// selects nothing.
/// </summary>
[Flags]
public enum OfflineEngineeringImportScope
{
    None = 0,
    BoardResources = 1 << 0,
    EquipmentTopology = 1 << 1,
    MonitorRules = 1 << 2,
    All = BoardResources | EquipmentTopology | MonitorRules
}

/// <summary>
/// Current and Imported start as empty stats and Diagnostics starts as an empty list, so none of
/// them is null on a new instance. Diagnostics has no setter, so callers add to it and cannot
/// replace it.
/// </summary>
public sealed class OfflineEngineeringImportPreview
{
    public string FilePath { get; set; } = string.Empty;
    public string MachineTypeId { get; set; } = string.Empty;
    public OfflineEngineeringImportScope Scope { get; set; }
    public bool CanApply { get; set; }
    public OfflineEngineeringImportStats Current { get; set; } = new();
    public OfflineEngineeringImportStats Imported { get; set; } = new();
    public List<string> Diagnostics { get; } = [];
}

public sealed class OfflineEngineeringImportResult
{
    public bool Success { get; set; }
    public string MachineTypeId { get; set; } = string.Empty;
    public OfflineEngineeringImportScope Scope { get; set; }
    public OfflineEngineeringImportStats Applied { get; set; } = new();
    public List<string> Diagnostics { get; } = [];
}

public sealed class OfflineEngineeringImportStats
{
    public int MotionCardCount { get; set; }
    public int AxisCount { get; set; }
    public int DigitalInputCount { get; set; }
    public int DigitalOutputCount { get; set; }
    public int AnalogInputCount { get; set; }
    public int AnalogOutputCount { get; set; }
    public int ActiveLowCount { get; set; }
    public int StationCount { get; set; }
    public int ModuleCount { get; set; }
    public int PartCount { get; set; }
    public int MonitorRuleCount { get; set; }
}
