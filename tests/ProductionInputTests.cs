/*
 * Checks the inputs a station run receives and the production helpers around them.
 * StationRunInput.FromFrozen copies units and the frozen point-revision snapshot out of a
 * ProductionStartContext, while manual and debug inputs carry none. Action contexts and
 * PointMotion.TryResolveRevision turn a point into a revision, preferring a frozen one and falling
 * back to the catalog's current one. Further tests pin the clamping of lot quantities, the state
 * of a dispatch checklist, the text of a binding report and the matching of plugin ids to platform
 * features.
 */
using BRAVANIA.Core.Models;
using BRAVANIA.Equipment.Actions;
using BRAVANIA.Equipment.Operation;
using BRAVANIA.Equipment.Parts;
using BRAVANIA.Motion.Abstractions;
using BRAVANIA.Motion.Models;
using BRAVANIA.Plugin.SDK;
using BRAVANIA.Plugin.SDK.IndustryPack;
using Xunit;

namespace BRAVANIA.Equipment.Tests;

public sealed class ProductionInputTests
{
    /// <summary>
    /// Created once per test run and shared by every test here; Start() freezes PointId to the
    /// Frozen revision.
    /// </summary>
    private static readonly Guid PointId = Guid.NewGuid();
    private static readonly Guid Frozen = Guid.NewGuid();

    /// <summary>
    /// Activation defaults to a fresh non-empty id; passing Guid.Empty lets tests check its
    /// refusal.
    /// </summary>
    private static ProductionStartContext Start(ProductionRunKind kind = ProductionRunKind.Production, Guid? activation = null) => new(
        new ProductionIdentitySnapshot(kind) { Units = [new ProductionUnitIdentity()] },
        activation ?? Guid.NewGuid(), "snapshot-1", Guid.NewGuid(),
        new ProcessStart(
            new ProcessRecipe(Guid.NewGuid(), 2, null, "recipe", "{}"),
            new ProcessExecutionBinding(Guid.NewGuid(), "eqp", "driver", "chamber", ["vac"],
                new Dictionary<string, string> { ["gas"] = "mfc1" }, new Dictionary<Guid, Guid> { [PointId] = Frozen }),
            ["unit-1"]));

    [Fact]
    public void A_frozen_production_input_carries_units_and_point_revisions()
    {
        var start = Start();

        var input = StationRunInput.FromFrozen(start);

        Assert.Equal(ProductionRunKind.Production, input.Origin);
        Assert.Single(input.Units);
        // The snapshot entry is carried across unchanged.
        Assert.Equal(Frozen, input.PointRevisions![PointId]);
        Assert.True(input.Production!.TryGetPointRevision(PointId, out var revision) && revision == Frozen);
        Assert.False(start.TryGetPointRevision(Guid.NewGuid(), out _));
        // The input holds its own dictionary instance, not the binding's.
        Assert.NotSame(start.ProcessStart.Binding.PointRevisionSnapshot, input.PointRevisions);
    }

    [Fact]
    public void Manual_and_debug_inputs_have_no_production_context()
    {
        // Each call builds a new manual input; all three checks show no units and no revisions.
        Assert.Equal((ProductionRunKind.ManualProcess, 0, null), (StationRunInput.ForManual().Origin, StationRunInput.ForManual().Units.Count, StationRunInput.ForManual().PointRevisions));
        Assert.Equal(ProductionRunKind.Debug, StationRunInput.ForDebug().Origin);
        // An empty activation is accepted for a debug run; only production requires one.
        Assert.Equal(ProductionRunKind.Debug, StationRunInput.FromFrozen(Start(ProductionRunKind.Debug, Guid.Empty)).Origin);
    }

    [Fact]
    public void Frozen_inputs_need_a_known_run_kind_and_production_needs_an_activation()
    {
        // A run kind cast from a bare number is refused with InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => StationRunInput.FromFrozen(Start((ProductionRunKind)9)));
        Assert.Throws<InvalidOperationException>(() => StationRunInput.FromFrozen(Start(activation: Guid.Empty)));
        Assert.Throws<ArgumentNullException>(() => StationRunInput.FromFrozen(null!));
    }

    [Fact]
    public void Action_contexts_resolve_only_non_empty_revisions()
    {
        // Every id but PointId resolves to Guid.Empty, which counts as no revision.
        Func<Guid, Guid> resolver = id => id == PointId ? Frozen : Guid.Empty;
        var context = new EquipmentActionContext("flow", new OperationHandle(Guid.NewGuid(), EquipmentOperationSource.Flow, "chamber"), resolver);

        Assert.True(context.TryGetPointRevision(PointId, out var revision) && revision == Frozen);
        Assert.False(context.TryGetPointRevision(Guid.NewGuid(), out _));
        Assert.True(new ActionCtx("hmi") { PointRevision = resolver }.TryGetPointRevision(PointId, out _));
        // Without a resolver the lookup fails and leaves the revision empty.
        Assert.False(new ActionCtx("hmi").TryGetPointRevision(PointId, out var none) || none != Guid.Empty);
    }

    [Theory]
    [InlineData(10, 4, 6, 40)]
    [InlineData(10, 12, 0, 100)]
    [InlineData(0, 3, 0, 0)]
    public void Lot_remaining_and_progress_are_clamped(int planned, int completed, int remaining, double progress)
    {
        var lot = new ProductionLot { LotId = "L1", PlannedQuantity = planned, CompletedQuantity = completed };

        Assert.Equal((remaining, progress), (lot.RemainingQuantity, lot.ProgressPercent));
    }

    [Fact]
    public void A_new_dispatch_checklist_is_pending_until_every_step_passes()
    {
        var checklist = new RecipeDispatchChecklist();
        // A new checklist has four steps, none passed or failed yet.
        Assert.Equal(4, checklist.Steps.Count);
        Assert.False(checklist.AllPassed || checklist.HasFailed);

        foreach (var step in checklist.Steps) step.State = RecipeDispatchStepState.Passed;
        Assert.True(checklist.AllPassed);

        // One failed step after all had passed flips both flags.
        checklist.Get(RecipeDispatchStepKind.MaterialBinding).State = RecipeDispatchStepState.Failed;
        Assert.True(checklist.HasFailed && !checklist.AllPassed);
    }

    [Fact]
    public void Binding_report_counts_errors_and_lists_each_issue()
    {
        var report = new BindingValidationReport(
        [
            new("missing", "Robot.Gripper", BindingValidationSeverity.Error, "not bound"),
            new("unbound", "Robot.Camera", BindingValidationSeverity.Warning, "optional"),
        ]);

        Assert.True(report.HasErrors);
        // The summary counts all issues, then errors and warnings separately.
        Assert.Equal("绑定校验：2 条问题（Error 1 / Warn 1）", report.Summary());
        // Each issue follows the summary as "[code][severity] target: message", and every line
        // ends with Environment.NewLine.
        Assert.Equal(
            $"绑定校验：2 条问题（Error 1 / Warn 1）{Environment.NewLine}[missing][Error] Robot.Gripper: not bound{Environment.NewLine}[unbound][Warning] Robot.Camera: optional{Environment.NewLine}",
            report.ToString());
        Assert.False(new BindingValidationReport([]).HasErrors);
    }

    /// <summary>
    /// Three dictionaries back the catalog lookups; each test fills only what its case needs.
    /// </summary>
    private sealed class FakePointCatalog : IPointCatalog
    {
        public Dictionary<string, PointDef> Defs { get; } = [];
        public Dictionary<Guid, PointItem> Revisions { get; } = [];
        public Dictionary<Guid, Guid> Current { get; } = [];

        public PointDef? FindDef(string key) => Defs.GetValueOrDefault(key);
        public PointItem? GetRevision(Guid revisionId) => Revisions.GetValueOrDefault(revisionId);
        public bool TryGetCurrentRevision(Guid pointId, out Guid revisionId) => Current.TryGetValue(pointId, out revisionId);
    }

    [Fact]
    public void Point_revisions_prefer_the_frozen_one_and_fall_back_to_the_current_one()
    {
        var current = Guid.NewGuid();
        var points = new FakePointCatalog();
        points.Defs["load"] = new PointDef(PointId, "load", "Load");
        points.Revisions[Frozen] = new PointItem();
        points.Current[PointId] = current;

        // The frozen map names Frozen and that revision exists, so it wins over the current one.
        Assert.True(PointMotion.TryResolveRevision(points, "load", new Dictionary<Guid, Guid> { [PointId] = Frozen }, out var def, out var frozen, out _));
        Assert.Equal((PointId, Frozen), (def!.PointId, frozen));
        // A frozen entry of Guid.Empty falls back to the catalog's current revision.
        Assert.True(PointMotion.TryResolveRevision(points, "load", new Dictionary<Guid, Guid> { [PointId] = Guid.Empty }, out _, out var fallback, out _));
        Assert.Equal(current, fallback);
        // With no frozen map, the current revision is used and the error text is empty.
        Assert.True(PointMotion.TryResolveRevision(points, "load", null, out _, out fallback, out var error) && error.Length == 0);
    }

    [Fact]
    public void Point_revisions_fail_for_missing_frozen_no_revision_empty_and_unknown_keys()
    {
        var points = new FakePointCatalog();
        points.Defs["load"] = new PointDef(PointId, "load", "Load");

        // A frozen id that the catalog does not hold fails outright with its own message, without
        // falling back.
        Assert.False(PointMotion.TryResolveRevision(points, "load", new Dictionary<Guid, Guid> { [PointId] = Frozen }, out _, out _, out var missingFrozen));
        Assert.StartsWith("load: 生产冻结的点位修订不存在", missingFrozen);
        Assert.False(PointMotion.TryResolveRevision(points, "load", null, out _, out _, out var noRevision));
        Assert.Contains("无可执行修订", noRevision);
        // A current revision of Guid.Empty is treated as none.
        points.Current[PointId] = Guid.Empty;
        Assert.False(PointMotion.TryResolveRevision(points, "load", null, out _, out _, out _));
        // A blank key fails with its own message and no definition.
        Assert.False(PointMotion.TryResolveRevision(points, " ", null, out var none, out _, out var empty));
        Assert.Equal(("点位键为空。", null), (empty, none));
        Assert.False(PointMotion.TryResolveRevision(points, "unload", null, out _, out _, out var unknown));
        Assert.Contains("unload", unknown);
    }

    [Theory]
    [InlineData("plugin.motion.axis", "Motion")]
    [InlineData("Plugin.Vision.CameraBasler", "Vision")]
    [InlineData("Plugin.Platform.Trajectory", "Trajectory")]
    [InlineData("Plugin.Platform.Trajectory2", null)]
    [InlineData("Plugin.Motion", null)]
    public void Plugins_belong_to_the_feature_whose_pattern_matches(string pluginId, string? feature)
    {
        // SingleOrDefault throws if two features match, so each case also checks that at most one
        // does.
        Assert.Equal(feature, PlatformFeatureCatalog.Features.SingleOrDefault(f => f.MatchesPlugin(pluginId))?.FeatureId);
    }

    [Fact]
    public void Feature_catalog_is_ordered_and_a_feature_without_patterns_matches_nothing()
    {
        Assert.Equal(["Vision", "Trajectory", "Motion"], PlatformFeatureCatalog.Features.OrderBy(f => f.Order).Select(f => f.FeatureId));
        // A feature built without patterns matches no plugin id.
        Assert.False(new PlatformFeatureDef("Empty", "n", "d", "i", 0).MatchesPlugin("Plugin.Motion.Axis"));
    }
}
