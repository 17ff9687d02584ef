/*
 * Models a machine as an id, a name, its list of stations and a state machine over EquipmentState.
 */
using BRAVANIA.Equipment.StateMachines;
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Equipment.Abstractions;

public interface IEquipment
{
    string Id { get; }
    string Name { get; }
    IReadOnlyList<IStation> Stations { get; }
    IStateMachine<EquipmentState> StateMachine { get; }
}
