/*
 * Resolves which point revision a station action should run. A non-empty frozen revision taken
 * from the supplied map wins, but only if the catalog still holds it. Otherwise the catalog's
 * current revision is used. The key overload first finds the definition and then delegates to the
 * definition overload.
 */
using BRAVANIA.Motion.Abstractions;
using BRAVANIA.Motion.Models;

namespace BRAVANIA.Equipment.Actions;

/// <summary>站动作点位引用解析。动作参数引用生产冻结的点位修订；
/// 无冻结修订时才按当前修订执行。</summary>
public static class PointMotion
{
    public static bool TryResolveRevision(
        IPointCatalog points,
        string? pointKey,
        IReadOnlyDictionary<System.Guid, System.Guid>? frozenRevisions,
        out PointDef? definition,
        out System.Guid revisionId,
        out string error)
    {
        System.ArgumentNullException.ThrowIfNull(points);
        // A null, empty or whitespace key fails before any catalog lookup, with both out values
        // cleared.
        if (string.IsNullOrWhiteSpace(pointKey))
        {
            definition = null;
            revisionId = System.Guid.Empty;
            error = "点位键为空。";
            return false;
        }
        definition = points.FindDef(pointKey!);
        if (definition is null)
        {
            revisionId = System.Guid.Empty;
            error = $"点位 {pointKey} 未发布或未带键。";
            return false;
        }
        if (TryResolveRevision(points, definition, frozenRevisions, out revisionId, out error))
        {
            return true;
        }
        // Failures from the definition overload are prefixed with the key, so a point "P1" yields
        // "P1: " followed by the inner message.
        error = $"{pointKey}: {error}";
        return false;
    }

    public static bool TryResolveRevision(
        IPointCatalog points,
        PointDef definition,
        IReadOnlyDictionary<System.Guid, System.Guid>? frozenRevisions,
        out System.Guid revisionId,
        out string error)
    {
        System.ArgumentNullException.ThrowIfNull(points);
        System.ArgumentNullException.ThrowIfNull(definition);
        // The frozen map is keyed by point id. An entry holding Guid.Empty counts as not frozen
        // and falls through to the current revision.
        if (frozenRevisions is not null &&
            frozenRevisions.TryGetValue(definition.PointId, out revisionId) &&
            revisionId != System.Guid.Empty)
        {
            // A frozen revision missing from the catalog is an error. It never falls back to the
            // current revision.
            if (points.GetRevision(revisionId) is null)
            {
                error = $"生产冻结的点位修订不存在: revision={revisionId:D}。";
                return false;
            }
            error = string.Empty;
            return true;
        }
        // Having no current revision and having an empty current revision id both count as
        // failure.
        if (!points.TryGetCurrentRevision(definition.PointId, out revisionId) ||
            revisionId == System.Guid.Empty)
        {
            error = $"点位 {definition.Key}（{definition.DisplayName}）无可执行修订。";
            return false;
        }
        error = string.Empty;
        return true;
    }
}
