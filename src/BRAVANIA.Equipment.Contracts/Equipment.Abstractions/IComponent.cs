/*
 * Read-only view of a component: its identifier, name, type string and owning module.
 */
namespace BRAVANIA.Equipment.Abstractions;

public interface IComponent
{
    string Id { get; }
    string Name { get; }
    string Type { get; }
    IModule Module { get; }
}
