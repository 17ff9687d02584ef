/*
 * Models a recipe dispatch as a checklist of steps whose state and detail are changed in place,
 * and a scan station as its last scan plus counters. Three event types, built on the shared event
 * base, each carry one such object.
 */
using BRAVANIA.Core.Events;

namespace BRAVANIA.Plugin.SDK;

public sealed class RecipeDispatchStep
{
    public required RecipeDispatchStepKind Kind { get; init; }
    public RecipeDispatchStepState State { get; set; }
    public string Detail { get; set; } = string.Empty;
    /// <summary>
    /// Local wall-clock time taken when the step is created; it is not refreshed automatically when
    /// State or Detail change.
    /// </summary>
    public DateTime UpdatedTime { get; set; } = DateTime.Now;
}

public sealed class RecipeDispatchChecklist
{
    public string RecipeName { get; set; } = string.Empty;
    public string DispatchedBy { get; set; } = string.Empty;
    public IReadOnlyList<RecipeDispatchStep> Steps { get; init; } = CreateDefaultSteps();
    /// <summary>
    /// True for an empty step list, since All succeeds on no elements; with the default four steps
    /// every one must be Passed.
    /// </summary>
    public bool AllPassed => Steps.All(s => s.State == RecipeDispatchStepState.Passed);
    public bool HasFailed => Steps.Any(s => s.State == RecipeDispatchStepState.Failed);

    /// <summary>
    /// Throws InvalidOperationException when no step has the kind; with duplicates the first in
    /// list order wins.
    /// </summary>
    public RecipeDispatchStep Get(RecipeDispatchStepKind kind) => Steps.First(s => s.Kind == kind);

    public static IReadOnlyList<RecipeDispatchStep> CreateDefaultSteps() =>
    [
        new() { Kind = RecipeDispatchStepKind.Dispatch },
        new() { Kind = RecipeDispatchStepKind.ParameterValidation },
        new() { Kind = RecipeDispatchStepKind.VersionConsistency },
        new() { Kind = RecipeDispatchStepKind.MaterialBinding }
    ];
}

public sealed class ScanRecord
{
    public string TrackId { get; init; } = string.Empty;
    public string SerialNumber { get; init; } = string.Empty;
    public bool Success { get; init; }
    public DateTime ScannedTime { get; init; } = DateTime.Now;
}

public sealed class ScanStationSnapshot
{
    public ScanRecord? LastScan { get; set; }
    public int TodayCount { get; set; }
    public int ErrorCount { get; set; }
}

public sealed class LotProgressChangedEvent : BRAVANIAEventBase
{
    public LotProgressChangedEvent(ProductionLot lot) => Lot = lot;
    public ProductionLot Lot { get; }
}

public sealed class RecipeDispatchChecklistChangedEvent : BRAVANIAEventBase
{
    public RecipeDispatchChecklistChangedEvent(RecipeDispatchChecklist checklist) => Checklist = checklist;
    public RecipeDispatchChecklist Checklist { get; }
}

public sealed class ScanRecordedEvent : BRAVANIAEventBase
{
    public ScanRecordedEvent(ScanRecord record) => Record = record;
    public ScanRecord Record { get; }
}
