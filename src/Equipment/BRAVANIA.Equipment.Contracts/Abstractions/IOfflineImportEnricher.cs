/*
 * Supplies the inputs an offline machine-type engineering import hands to each enricher: the
 * machine type id, its motion configuration and its equipment options. Enrichers run
 * asynchronously and accept a cancellation token.
 */
using BRAVANIA.Core.Cfg.Options;
using BRAVANIA.Equipment.Cfg;

namespace BRAVANIA.Equipment.Abstractions;

/// <summary>
/// All three properties are required init-only members, so every context must be fully populated
/// when it is created.
/// </summary>
public sealed class OfflineEngineeringImportContext
{
    public required string MachineTypeId { get; init; }
    public required MotionConfig Motion { get; init; }
    public required EquipmentOptions Equipment { get; init; }
}

/// <summary>离线机型工程资料导入时的补充钩子。</summary>
public interface IOfflineImportEnricher
{
    System.Threading.Tasks.Task EnrichAsync(
        OfflineEngineeringImportContext context,
        System.Threading.CancellationToken cancellationToken = default);
}
