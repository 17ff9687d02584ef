/*
 * Extension readers that turn a part's string parameters into double, int or bool. They parse with
 * invariant rules and return the given fallback when the key is missing or the text does not
 * parse.
 */
using System.Globalization;

namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// 部件参数的类型化读取扩展。
/// 从 <see cref="PartBase.Params"/> 读取，不修改原始字符串；
/// 解析失败时返回 fallback，不抛异常。
/// </summary>
public static class PartParams
{
    public static double GetDouble(
        this IReadOnlyDictionary<string, string> partParams,
        string key,
        double fallback)
    {
        // With invariant culture "1.5" parses and "1,5" does not, so "1,5" yields the fallback.
        // NumberStyles.Float also accepts exponents such as "2e3".
        if (!partParams.TryGetValue(key, out var text) ||
            !double.TryParse(
                text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            return fallback;
        return value;
    }

    public static int GetInt(
        this IReadOnlyDictionary<string, string> partParams,
        string key,
        int fallback)
    {
        // NumberStyles.Integer allows surrounding spaces and a leading sign but no decimal point,
        // so "3.0" returns the fallback.
        if (!partParams.TryGetValue(key, out var text) ||
            !int.TryParse(
                text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
            return fallback;
        return value;
    }

    public static bool GetBool(
        this IReadOnlyDictionary<string, string> partParams,
        string key,
        bool fallback)
    {
        if (!partParams.TryGetValue(key, out var text) ||
            !TryParseBool(text, out var value))
            return fallback;
        return value;
    }

    private static bool TryParseBool(string text, out bool value)
    {
        // After trimming, only the listed spellings match. Text such as "yes" or "tRue" fails, so
        // GetBool returns the fallback.
        switch (text.Trim())
        {
            case "true":
            case "True":
            case "TRUE":
            case "1":
                value = true;
                return true;
            case "false":
            case "False":
            case "FALSE":
            case "0":
                value = false;
                return true;
            default:
                value = false;
                return false;
        }
    }
}
