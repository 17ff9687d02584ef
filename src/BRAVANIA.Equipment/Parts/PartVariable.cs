/*
 * Describes one readable part value, including its path, display text, value type, unit, poll
 * interval and getter delegate. PartObservation builds such values with paths of the form
 * device/tag/partKey/property.
 */
namespace BRAVANIA.Equipment.Parts;

/// <summary>部件变量的路径、显示和读取契约；具体部件通过合同类型化扩展方法发布。</summary>
public sealed record PartVariable
{
    public required string Path { get; init; }
    public required string DisplayName { get; init; }
    public PartVariableType Type { get; init; } = PartVariableType.String;
    public string? Unit { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// Defaults to polling every 200 ms unless set.
    /// </summary>
    public int PollIntervalMs { get; init; } = 200;
    public required Func<object?> Getter { get; init; }
}

/// <summary>公共机台模型的 equipment 级稳定设备书签。</summary>
public static class PartObservation
{
    public static PartVariable DeviceTag(
        string tag,
        string partKey,
        string property,
        string propertyTitle,
        PartVariableType type,
        Func<object?> getter,
        string? unit = null,
        string? description = null,
        int pollIntervalMs = 200) => new()
        {
            Path = $"device/{tag}/{NormalizeName(partKey)}/{property}",
            DisplayName = propertyTitle,
            Type = type,
            Unit = unit,
            Description = description,
            PollIntervalMs = pollIntervalMs,
            Getter = getter
        };

    /// <summary>
    /// A blank key becomes "unknown", and other keys are trimmed, so " Pump1 " gives the path
    /// segment "Pump1".
    /// </summary>
    private static string NormalizeName(string partKey) =>
        string.IsNullOrWhiteSpace(partKey) ? "unknown" : partKey.Trim();
}
