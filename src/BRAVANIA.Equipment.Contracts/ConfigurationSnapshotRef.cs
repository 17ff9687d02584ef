/*
 * Names one configuration snapshot by domain, id, content hash and version.
 */
namespace BRAVANIA.Plugin.SDK.Behavior;

public sealed record ConfigurationSnapshotRef(
    ConfigurationSnapshotDomain Domain,
    string SnapshotId,
    string ContentHash,
    string Version);
