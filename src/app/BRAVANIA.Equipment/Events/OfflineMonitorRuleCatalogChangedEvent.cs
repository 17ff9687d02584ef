using BRAVANIA.Core.Events;

namespace BRAVANIA.Equipment.Events;

/// <summary>
/// Fired when offline monitor rule files are reloaded. It carries only counts so
/// observers never receive rule paths or other host/runtime details.
/// </summary>
public sealed class OfflineMonitorRuleCatalogChangedEvent : BRAVANIAEventBase
{
    public OfflineMonitorRuleCatalogChangedEvent(int ruleCount)
    {
        // Stored as given, with no range check; this count is the only data the event carries.
        RuleCount = ruleCount;
    }

    public int RuleCount { get; }
}
