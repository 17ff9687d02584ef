/*
 * Models a station inside an equipment with its modules and state machine, and acts as an action
 * host. Any object can be bound as its action implementation and read back through the nullable
 * ActionImplementation.
 */
using BRAVANIA.Equipment.Actions;
using BRAVANIA.Equipment.StateMachines;
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Equipment.Abstractions;

public interface IStation : IEquipmentActionHost
{
    object? ActionImplementation { get; }
    void BindActionImplementation(object implementation);

    string Id { get; }
    string Key { get; }
    string Path { get; }
    string Name { get; }
    IReadOnlyList<IModule> Modules { get; }
    IEquipment Equipment { get; }
    IStateMachine<EquipmentState> StateMachine { get; }
}
