/*
 * Lists named I/O endpoints, each tagged with one of four kinds, and returns the typed digital or
 * analog input or output for a key. Each kind has a matching accessor of the same name.
 */
using BRAVANIA.Motion.Abstractions;

namespace BRAVANIA.Equipment.Abstractions;

public enum EndpointKind
{
    Di,
    Do,
    Ai,
    Ao
}

public sealed record EndpointDirectoryEntry(
    string Key,
    EndpointKind Kind,
    string Name);

public interface IEndpointDirectory
{
    IReadOnlyList<EndpointDirectoryEntry> Entries { get; }

    IDigitalInput Di(string key);
    IDigitalOutput Do(string key);
    IAnalogInput Ai(string key);
    IAnalogOutput Ao(string key);
}
