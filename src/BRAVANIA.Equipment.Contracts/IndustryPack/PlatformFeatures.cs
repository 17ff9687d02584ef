namespace BRAVANIA.Plugin.SDK.IndustryPack;

/// <summary>
/// A toggleable platform capability — a product LINE (Vision / Trajectory / Motion …),
/// not just a Designer flag.
/// </summary>
/// <param name="managedPluginPatterns">
/// Patterns of plugin ids this capability governs. A package's <c>DisabledPlugins</c> uses the same
/// vocabulary: a pattern ending in <c>*</c> matches by prefix. A feature switch gives a package a
/// one-click way to enable/disable every governed plugin; templates can still disable finer-grained
/// plugins individually.
/// </param>
public sealed class PlatformFeatureDef
{
    public PlatformFeatureDef(
        string featureId,
        string nameKey,
        string descriptionKey,
        string icon,
        int order,
        params string[] managedPluginPatterns)
    {
        FeatureId              = featureId;
        NameKey                = nameKey;
        DescriptionKey         = descriptionKey;
        Icon                   = icon;
        Order                  = order;
        // The params array is stored as given. With no patterns, MatchesPlugin always returns
        // false.
        ManagedPluginPatterns = managedPluginPatterns;
    }

    public string                     FeatureId       { get; }
    public string                     NameKey         { get; }
    public string                     DescriptionKey  { get; }
    public string                     Icon            { get; }
    public int                        Order           { get; }
    public IReadOnlyList<string> ManagedPluginPatterns { get; }

    /// <summary>True if <paramref name="pluginId"/> is governed by this capability.</summary>
    public bool MatchesPlugin(string pluginId) =>
        ManagedPluginPatterns.Any(pattern => MatchesPattern(pluginId, pattern));

    private static bool MatchesPattern(string pluginId, string pattern)
    {
        // Only a trailing '*' acts as a wildcard. A '*' anywhere else is compared literally.
        if (pattern.EndsWith("*", StringComparison.Ordinal))
        {
            // "Plugin.Motion.*" ignores its trailing '*' while checking the prefix.
            var prefix = pattern[..^1];
            // Prefix match ignores case: "Plugin.Vision.Camera*" matches "plugin.vision.camera2".
            // "Plugin.Motion.*" keeps the dot in its prefix, so it does not match "Plugin.Motion"
            // itself.
            return pluginId.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }
        // Without a wildcard, the whole id must match, ignoring case.
        return string.Equals(pluginId, pattern, StringComparison.OrdinalIgnoreCase);
    }
}

/// <summary>静态平台能力目录（与包解耦）。管控哪些插件 id 由能力本身定义，产品包不各自重复登记。</summary>
public static class PlatformFeatureCatalog
{
    /// <summary>按顺序。新增平台能力只改此目录一处。</summary>
    public static IReadOnlyList<PlatformFeatureDef> Features { get; } = new[]
    {
        new PlatformFeatureDef(
            "Vision", "IndustryPack.Feature.Vision", "IndustryPack.Feature.VisionDesc", "Camera", 10,
            "Plugin.Vision.Camera*", "Plugin.Vision.Algorithm.*", "Plugin.FlowNodes.Vision"),
        new PlatformFeatureDef(
            // Trajectory is an editing/visualization capability, not hardware I/O.
            "Trajectory", "IndustryPack.Feature.Trajectory", "IndustryPack.Feature.TrajectoryDesc", "Trajectory", 20,
            "Plugin.Platform.Trajectory"),
        new PlatformFeatureDef(
            "Motion", "IndustryPack.Feature.Motion", "IndustryPack.Feature.MotionDesc", "Motion", 30,
            "Plugin.Platform.Motion", "Plugin.FlowNodes.Motion", "Plugin.Motion.*"),
    };
}
