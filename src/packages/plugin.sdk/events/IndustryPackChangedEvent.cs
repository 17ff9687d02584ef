using BRAVANIA.Core.Events;

namespace BRAVANIA.Plugin.SDK.IndustryPack;

/// <summary>
/// Published after the active package selection changes.
/// Payload carries the new package id.
/// </summary>
public sealed class IndustryPackChangedEvent : BRAVANIAEventBase
{
    /// <summary>
    /// PackId is stored as given, with no null or empty check.
    /// </summary>
    public IndustryPackChangedEvent(string packId) { PackId = packId; }
    public string PackId { get; }
}
