/*
 * Declares a store of drivers that adds or replaces them, removes them by predicate and finds them
 * by id, by type or in full.
 */
namespace BRAVANIA.Equipment.Abstractions;

public interface IDriverRegistry
{
    void Register(IDriver driver);

    void RegisterOrReplace(IDriver driver);

    int RemoveWhere(Func<IDriver, bool> predicate);

    T Resolve<T>(string driverId) where T : class, IDriver;
    IEnumerable<IDriver> GetByType(string driverType);
    IEnumerable<IDriver> All { get; }
}
