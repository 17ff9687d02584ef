/*
 * Models a module inside a station, addressed by id, key and path, with its root part references
 * and its own state machine.
 */
using BRAVANIA.Equipment.Parts;
using BRAVANIA.Equipment.StateMachines;
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Equipment.Abstractions;

public interface IModule
{
    string Id { get; }
    string Key { get; }
    string Path { get; }
    string Name { get; }
    IReadOnlyList<PartReference> PartRoots { get; }
    IStation Station { get; }
    IStateMachine<EquipmentState> StateMachine { get; }
}
