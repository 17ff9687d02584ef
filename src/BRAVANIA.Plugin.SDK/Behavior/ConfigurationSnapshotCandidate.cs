/*
 * Holds a snapshot reference and its errors; valid when none were reported.
 */
namespace BRAVANIA.Plugin.SDK.Behavior;


public sealed record ConfigurationSnapshotCandidate(
    ConfigurationSnapshotRef Snapshot,
    IReadOnlyList<string> Errors
)
{
    public bool IsValid => Errors.Count == 0;
}
