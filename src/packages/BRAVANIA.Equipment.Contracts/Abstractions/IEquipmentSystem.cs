/*
 * Declares the top-level facade over the equipment, which adds initialization, health and
 * last-error tracking to the operation manager and to disposal. It finds stations by key, parts by
 * path or path prefix, drivers by id or type, and it lists the endpoints. The lifecycle runs
 * through InitializeAsync, StopAsync and Shutdown. Faults, emergency stops and safety-check
 * results are reported into it. BeginOperation returns a handle that EndOperation takes back, so
 * callers pair each begin with an end on that handle.
 */
using BRAVANIA.Core.Models;
using BRAVANIA.Equipment.Operation;
using BRAVANIA.Equipment.Parts;
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Equipment.Abstractions;

public interface IEquipmentSystem : IDisposable, IEquipmentOperationManager
{
    bool IsInitialized { get; }
    bool IsHealthy { get; }
    string LastError { get; }

    IEquipment Equipment { get; }
    IReadOnlyList<IStation> Stations { get; }

    IStation GetStation(string key);
    bool TryGetStation(string key, out IStation station);

    IPart GetPart(string path);
    bool TryGetPart(string path, out IPart part);
    IReadOnlyList<IPart> FindParts(string pathPrefix);

    IReadOnlyList<IDriver> Drivers { get; }
    bool TryGetDriver<T>(string driverId, out T driver) where T : class, IDriver;
    IReadOnlyList<IDriver> GetDriversByType(string driverType);

    IReadOnlyList<EndpointDirectoryEntry> Endpoints { get; }

    Task InitializeAsync(CancellationToken ct = default);
    Task StopAsync(CancellationToken ct = default);
    void Shutdown();

    void ReportFault(string stationKey, AbortReason reason);
    /// <summary>
    /// stationKey defaults to null, so an emergency stop can be reported without naming a station.
    /// </summary>
    void ReportEmergencyStop(string? stationKey = null);
    Task ApplySafetyViolationAsync(SafetyCheckResult result, CancellationToken ct = default);

    OperationHandle BeginOperation(EquipmentOperationSource owner, string scope);
    void EndOperation(OperationHandle handle);
}
