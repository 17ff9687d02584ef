/*
 * Builds and classifies the string keys that name hardware resources. Card, Axis and Io compose
 * keys with invariant culture, and TryParse derives a resource kind from the key's shape alone
 * through one generated regex. For example, card 0 gives "Hardware:0", its axis 2 gives
 * "Hardware:0:Axis2" and its DO channel 0 gives "Hardware:0.DO0".
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace BRAVANIA.Core.Hardware;

/// <summary>
/// 硬件资源类型（由资源键推导）。老配置缺失 Kind 时按默认值 <see cref="Motion"/> 读入。
/// </summary>
public enum HardwareResourceKeyKind
{
    Motion = 0,
    DigitalInput,
    DigitalOutput,
    AnalogInput,
    AnalogOutput
}

/// <summary>
/// 资源键的解析结果。
/// </summary>
/// <param name="Kind">由键推导出的资源类型。</param>
public readonly record struct HardwareResourceKeyInfo(HardwareResourceKeyKind Kind);

/// <summary>
/// 硬件资源的稳定权威键：板卡 <c>Hardware:&lt;CardId&gt;</c>，轴 <c>Hardware:&lt;CardId&gt;:Axis&lt;Index&gt;</c>，
/// IO 通道 <c>{pad}.{logical}</c>（如 <c>Hardware:0.DI3</c>）。资源类型只由键推导。
/// </summary>
public static partial class HardwareResourceKeys
{
    /// <summary>板卡键。</summary>
    public static string Card(int cardId) => string.Create(CultureInfo.InvariantCulture, $"Hardware:{cardId}");

    /// <summary>板卡上第 <paramref name="index"/> 根轴的键。</summary>
    public static string Axis(int cardId, int index) => string.Create(CultureInfo.InvariantCulture, $"{Card(cardId)}:Axis{index}");

    /// <summary>板卡上 IO 通道的键；<paramref name="tag"/> 为 DI/DO/AI/AO。</summary>
    public static string Io(string tag, int cardId, int channel) => string.Create(CultureInfo.InvariantCulture, $"{Card(cardId)}.{tag}{channel}");

    /// <summary>由键推导资源类型；无法识别的键返回 false。</summary>
    public static bool TryParse(string? key, out HardwareResourceKeyInfo info)
    {
        // Setting info here makes every false return leave it as default, whose Kind is Motion, so
        // callers must check the return value.
        info = default;
        if (string.IsNullOrWhiteSpace(key)) return false;

        // The key is trimmed first, so surrounding whitespace still matches.
        var match = KeyPattern().Match(key.Trim());
        if (!match.Success) return false;
        // Any key ending in ":Axis<digits>", such as "Hardware:0:Axis2", is Motion.
        if (match.Groups["axis"].Success)
        {
            info = new HardwareResourceKeyInfo(HardwareResourceKeyKind.Motion);
            return true;
        }

        // The regex matches the tag case-insensitively, so the tag is upper-cased before the
        // switch, and the default arm can only be AO.
        info = new HardwareResourceKeyInfo(match.Groups["tag"].Value.ToUpperInvariant() switch
        {
            "DI" => HardwareResourceKeyKind.DigitalInput,
            "DO" => HardwareResourceKeyKind.DigitalOutput,
            "AI" => HardwareResourceKeyKind.AnalogInput,
            _ => HardwareResourceKeyKind.AnalogOutput,
        });
        return true;
    }

    /// <summary>
    /// Any dot-free text is accepted before ":Axis" or the dot, so "X:Axis1" and "Rack.do4" also
    /// parse, while "Hardware:0.DI" fails because it has no digits.
    /// </summary>
    [GeneratedRegex(@"^(?:[^.]+:Axis(?<axis>\d+)|[^.]+\.(?<tag>DI|DO|AI|AO)\d+)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex KeyPattern();
}
