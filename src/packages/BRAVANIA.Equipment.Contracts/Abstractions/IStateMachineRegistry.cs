/*
 * Keeps device state machines keyed by id. Unregister reports success as a bool, Find returns a
 * nullable lookup, and GetByDomain filters by domain.
 */
using BRAVANIA.Equipment.StateMachines;

namespace BRAVANIA.Equipment.Abstractions;

public interface IStateMachineRegistry
{
    void Register(IDeviceStateMachine machine);
    bool Unregister(string machineId);
    IDeviceStateMachine? Find(string machineId);
    IEnumerable<IDeviceStateMachine> GetByDomain(string domain);
    IEnumerable<IDeviceStateMachine> All { get; }
}
