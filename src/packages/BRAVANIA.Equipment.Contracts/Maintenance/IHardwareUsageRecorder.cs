/*
 * Keeps hardware usage counters: registers them, increments by resource path and metric, resets by
 * id and lists snapshots.
 */
namespace BRAVANIA.Equipment.Maintenance;

public interface IHardwareUsageRecorder
{
    void Register(HardwareUsageCounterDefinition definition);
    /// <summary>
    /// amount defaults to 1, so a plain call counts one use.
    /// </summary>
    bool TryIncrement(string resourcePath, string metricKey, long amount = 1);
    bool TryReset(string counterId);
    IReadOnlyList<HardwareUsageCounterSnapshot> GetCounters();
}
