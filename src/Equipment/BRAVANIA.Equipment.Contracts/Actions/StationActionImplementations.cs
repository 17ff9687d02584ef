/*
 * Holds a process-wide static map from station key to implementation object, compared
 * case-insensitively. Every read and write locks the dictionary itself.
 */
namespace BRAVANIA.Equipment.Actions;

/// <summary>站级动作实现静态注册表。</summary>
public static class StationActionImplementations
{
    private static readonly System.Collections.Generic.Dictionary<string, object> Implementations =
        new(System.StringComparer.OrdinalIgnoreCase);

    public static void Register(string stationKey, object implementation)
    {
        if (string.IsNullOrWhiteSpace(stationKey))
        {
            throw new System.ArgumentException("工站键不能为空。", nameof(stationKey));
        }
        System.ArgumentNullException.ThrowIfNull(implementation);
        lock (Implementations)
        {
            // Registering an existing key, in any letter case, replaces the earlier
            // implementation.
            Implementations[stationKey] = implementation;
        }
    }

    public static object? Find(string stationKey)
    {
        lock (Implementations)
        {
            // Unlike Register, Find does not validate the key. An unknown key returns null.
            return Implementations.TryGetValue(stationKey, out var value) ? value : null;
        }
    }

    public static void Clear()
    {
        lock (Implementations)
        {
            Implementations.Clear();
        }
    }
}
