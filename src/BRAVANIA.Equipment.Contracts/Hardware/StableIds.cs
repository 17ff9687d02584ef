using System.Security.Cryptography;
using System.Text;

namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>
/// Derives deterministic GUIDs from an MD5 hash of domain keys. This gives a
/// Module the SAME id on every instance, so its I/O variables (which are keyed
/// "{EndpointId}.{VariableId}") stay stable across variants and restarts.
///
/// Do NOT hash with <c>string.GetHashCode()</c>: .NET randomizes that
/// per-process, which would break cross-instance consistency entirely.
/// </summary>
public static class StableIds
{
    /// <summary>Stable id of a Module placed inside a Station of a Machine.</summary>
    public static Guid Module(string machineId, string stationKey, string moduleKey)
        => Derive(machineId?.Trim(), stationKey?.Trim(), moduleKey?.Trim());

    /// <summary>
    /// Derives a stable GUID from an ordered tuple of parts. Each part is joined
    /// with "|", so ("a","bc") and ("ab","c") yield different ids. Pure and
    /// deterministic: identical input produces the same id on every instance
    /// and every restart.
    /// </summary>
    public static Guid Derive(params string[] parts)
    {
        // Null parts join as empty strings, and trimming in Module makes " A" and "A" derive the
        // same id.
        var key = string.Join("|", parts);
        // Changing the encoding or the "|" separator changes every id ever derived from these
        // keys.
        var hash = MD5.HashData(Encoding.UTF8.GetBytes(key));
        // MD5 produces exactly 16 bytes, the length the Guid byte-array constructor requires.
        return new Guid(hash);
    }
}
