/*
 * Converts a loosely typed value, either a CLR object or a JsonElement, to T for recipe setters.
 * An exact type match returns at once, and null is accepted only for nullable or reference
 * targets. JSON is read with a typed getter, and everything else goes through Enum or
 * Convert.ChangeType.
 */
using System.Globalization;
using System.Text.Json;

namespace BRAVANIA.Equipment.Recipes;

public static class RecipeValue
{
    public static T? ConvertTo<T>(object? value)
    {
        if (value is T typed)
        {
            return typed;
        }

        var targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        if (value is null)
        {
            // For T = double? the target is double and null yields default, which is null. For T =
            // int, null throws, and RecipeJson reports that as an invalid value.
            if (targetType.IsValueType && Nullable.GetUnderlyingType(typeof(T)) is null)
                throw new InvalidCastException($"配方值不能转换为非空类型 {targetType.Name}。");
            return default;
        }
        if (value is JsonElement json)
        {
            if (json.ValueKind == JsonValueKind.Null)
            {
                return ConvertTo<T>(null);
            }
            value = ReadJsonValue(json, targetType);
        }
        if (targetType.IsEnum)
        {
            // JSON enum values reach this point as text from ReadJsonValue, so Enum.Parse handles
            // both names, case-insensitively, and numeric strings.
            return value is string text ? (T)Enum.Parse(targetType, text, ignoreCase: true) : (T)Enum.ToObject(targetType, Convert.ToInt32(value, CultureInfo.InvariantCulture));
        }

        return (T)Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
    }

    private static object? ReadJsonValue(JsonElement json, Type targetType)
    {
        if (targetType == typeof(string)) return json.GetString();
        if (targetType == typeof(bool)) return json.GetBoolean();
        if (targetType == typeof(int)) return json.GetInt32();
        if (targetType == typeof(long)) return json.GetInt64();
        if (targetType == typeof(float)) return json.GetSingle();
        if (targetType == typeof(double)) return json.GetDouble();
        if (targetType == typeof(decimal)) return json.GetDecimal();

        // Other targets receive the element's text, which Convert.ChangeType or Enum.Parse then
        // interprets.
        return json.ToString();
    }
}
