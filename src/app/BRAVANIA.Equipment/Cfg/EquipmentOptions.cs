/*
 * Holds the configured equipment tree and flattens it into dotted part and port paths. The public
 * EnumerateParts walks the stations and modules in list order. It hands each module's part list to
 * the private recursive overload, which yields each part before its descendants. EnumeratePorts
 * and GetRequiredPart both build on that walk. All three are lazy, so each enumeration reads the
 * lists as they are at that moment.
 */
using BRAVANIA.Core.Cfg;
using BRAVANIA.Equipment.Parts;
using System;
using System.Collections.Generic;

namespace BRAVANIA.Equipment.Cfg;

/// <summary>
/// Logical equipment definition shared by runtime containers and tools.
/// The tree owns part declarations; each part exposes its ports for hardware bindings.
/// </summary>
[CfgPath("Equipment")]
public sealed class EquipmentOptions
{
    public string Description { get; set; }
    public string Name { get; set; } = string.Empty;
    public List<StationOptions> Stations { get; set; } = [];

    /// <summary>
    /// Paths restart at every module, so station and module identities never enter a path. A root
    /// part "Head" with child "Pin" yields "Head" and then "Head.Pin", and two modules whose parts
    /// share an Id produce equal paths.
    /// </summary>
    public IEnumerable<(string Path, PartDecl Declaration)> EnumerateParts()
    {
        foreach (var station in Stations)
        {
            foreach (var module in station.Modules)
            {
                foreach (var part in EnumerateParts(module.Parts, string.Empty))
                {
                    yield return part;
                }
            }
        }
    }

    public IEnumerable<(string Path, PartPortConfiguration Port)> EnumeratePorts()
    {
        foreach (var part in EnumerateParts())
        {
            foreach (var port in part.Declaration.Ports)
            {
                // A port path is the part path plus the port key: part "Head.Pin" with key "vac"
                // gives "Head.Pin.vac".
                yield return (part.Path + "." + port.Key, port);
            }
        }
    }

    public PartDecl GetRequiredPart(string path)
    {
        foreach (var part in EnumerateParts())
        {
            // This is a linear scan with ordinal case-insensitive comparison. When paths are
            // equal, the first part in walk order wins, and no match falls through to the
            // exception.
            if (string.Equals(part.Path, path, StringComparison.OrdinalIgnoreCase))
            {
                return part.Declaration;
            }
        }
        throw new InvalidOperationException("设备配置中不存在部件 " + path + "。");
    }

    private static IEnumerable<(string Path, PartDecl Declaration)> EnumerateParts(
        IReadOnlyList<PartDecl> parts,
        string parent)
    {
        foreach (var part in parts)
        {
            var path = part.Id;
            if (parent.Length > 0)
            {
                path = parent + "." + part.Id;
            }
            yield return (path, part);
            foreach (var child in EnumerateParts(part.Parts, path))
            {
                yield return child;
            }
        }
    }
}

public sealed class PartPortConfiguration
{
    public string Key { get; set; } = string.Empty;
    public Core.Hardware.HardwareResourceKeyKind? ExpectedKind { get; set; }
    public HardwareResourceRef Resource { get; set; }
    public string UnboundReason { get; set; }
}
