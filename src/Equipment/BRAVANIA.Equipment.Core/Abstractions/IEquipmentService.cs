/*
 * Equipment lifecycle contract with async initialize, reload and stop, synchronous fault and
 * emergency-stop reporting, and an async safety-violation handler; marked obsolete in favor of
 * IEquipmentSystem.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BRAVANIA.Core.Models;
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Equipment.Abstractions;

[Obsolete("请使用 IEquipmentSystem")]
public interface IEquipmentService
{
    Task InitializeAsync(CancellationToken cancellationToken);

    Task ReloadAsync(CancellationToken cancellationToken);

    Task StopAsync(CancellationToken cancellationToken);

    void ReportFault(string stationKey, AbortReason reason);

    void ReportEmergencyStop(string? stationKey = null);

    Task ApplySafetyViolationAsync(SafetyCheckResult result, CancellationToken cancellationToken = default);
}
