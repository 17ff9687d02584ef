/*
 * Identifies a disposable driver by type and id and reports its status and availability.
 */
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Equipment.Abstractions;

public interface IDriver : IDisposable
{
    string DriverType { get; }
    string DriverId { get; }

    DriverStatus Status { get; }
    bool IsAvailable { get; }
}
