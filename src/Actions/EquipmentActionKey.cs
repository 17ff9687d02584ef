/*
 * Wraps an action key string that is trimmed, non-blank and free of '|'. Keys compare
 * case-insensitively by ordinal rules, so " Evac " and "evac" become equal dictionary keys. A
 * default-constructed key has a null Value, which IsEmpty, GetHashCode and ToString all treat as
 * empty.
 */
using System;

namespace BRAVANIA.Equipment.Actions;

/// <summary>
/// 设备动作公共稳定身份。
/// </summary>
public readonly struct EquipmentActionKey : IEquatable<EquipmentActionKey>
{
    public EquipmentActionKey(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            throw new ArgumentException("设备动作键不能为空。", nameof(value));

        var normalized = value.Trim();
        if (normalized.Contains('|', StringComparison.Ordinal))
            throw new ArgumentException(
                $"设备动作键不能包含保留分隔符 '|'.",
                nameof(value));

        Value = normalized;
    }

    public string Value { get; }

    public bool IsEmpty => string.IsNullOrEmpty(Value);

    public static EquipmentActionKey Parse(string value) => new(value);

    public static bool TryParse(
        string? value,
        out EquipmentActionKey key)
    {
        // Checks the same rules as the constructor before calling it, so TryParse does not throw;
        // on failure the output is the default, empty key.
        if (string.IsNullOrWhiteSpace(value)
            || value.AsSpan().Trim().Contains('|'))
        {
            key = default;
            return false;
        }

        key = new EquipmentActionKey(value);
        return true;
    }

    /// <summary>
    /// Equality ignores case to match GetHashCode below; changing one without the other would break
    /// lookups in dictionaries keyed by EquipmentActionKey.
    /// </summary>
    public bool Equals(EquipmentActionKey other) =>
        StringComparer.OrdinalIgnoreCase.Equals(Value, other.Value);

    public override bool Equals(object? obj) =>
        obj is EquipmentActionKey key && Equals(key);

    public override int GetHashCode() =>
        Value is null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Value);

    public override string ToString() => Value ?? string.Empty;

    public static bool operator ==(EquipmentActionKey left, EquipmentActionKey right) =>
        left.Equals(right);

    public static bool operator !=(EquipmentActionKey left, EquipmentActionKey right) =>
        !left.Equals(right);
}
