using BRAVANIA.Core.Cfg;

namespace BRAVANIA.Plugin.SDK.IndustryPack;

/// <summary>
/// AppConfig node <c>IndustryPack</c>. Persists the active package id and a per-platform-feature
/// on/off matrix.
/// </summary>
[CfgPath("IndustryPack")]
public sealed class IndustryPackOptions
{
    /// <summary>
    /// Both ids start as empty strings, so a new instance never returns null.
    /// </summary>
    public string CurrentPackId { get; set; } = string.Empty;

    /// <summary>featureId → enabled. A missing entry = default (enabled).</summary>
    public Dictionary<string, bool> EnabledPlatformFeatures { get; set; } = new();

    public string ActiveRecipePluginId { get; set; } = string.Empty;
}
