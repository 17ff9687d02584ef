/*
 * Maps functional slot kinds between the unified ResourceKind enum and the legacy form, where kind
 * is either a legacy number from 0 to 12 or a member name. Both converters send every read through
 * the static parsers, so they accept the same input, and both read a JSON null as AxisMotion.
 * Writes differ: Newtonsoft emits the legacy number, while System.Text.Json emits the member name.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

using BRAVANIA.Core.Resources;

namespace BRAVANIA.Equipment.Cfg;

/// <summary>
/// 旧枚举 <c>FunctionalSlotKind</c>（数值 0-12）到 <see cref="ResourceKind"/> 统一枚举的兼容解析。
/// 磁盘格式不变：功能资源槽位 JSON 对象的 <c>kind</c> 字段仍然是数值或名字，
/// 名字先查别名（别名在段枚举之外先行兼容）再按枚举名解析，数值按旧枚举同一批数值解析。
/// </summary>
public static class FunctionalSlotKindCompat
{
    /// <summary>
    /// The array index is the legacy numeric value, so the order of entries is the disk format.
    /// Moving an entry changes what existing files mean, and both ParseNumber and ToLegacyNumber
    /// depend on it. For example, 4 reads as Flowmeter and Flowmeter writes as 4.
    /// </summary>
    private static readonly ResourceKind[] LegacyValues =
    [
        ResourceKind.AxisMotion,      // 0
        ResourceKind.PressureGauge,   // 1（段成员，旧别名收口）
        ResourceKind.VacuumGauge,     // 2
        ResourceKind.VoltmeterGauge,  // 3
        ResourceKind.Flowmeter,       // 4
        ResourceKind.GasFlowValve,    // 5
        ResourceKind.DiscretePump,    // 6
        ResourceKind.PressureReader,  // 7
        ResourceKind.VacuumReader,    // 8
        ResourceKind.VoltmeterReader, // 9
        ResourceKind.Manometer,       // 10
        ResourceKind.Baraometer,      // 11
        ResourceKind.Accumeter        // 12
    ];

    /// <summary>旧别名名字（非段枚举成员）到新成员的兼容表。</summary>
    private static readonly Dictionary<string, ResourceKind> LegacyNames =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["VacuumGauge"] = ResourceKind.PressureGauge,
        };

    /// <summary>
    /// 按旧枚举成员名解析（<c>AxisMotion</c>/<c>PressureGauge</c>/<c>VacuumGauge</c>…）；别名只用于非成员名，成员名不被别名改写。
    /// </summary>
    public static ResourceKind ParseName(string name)
    {
        // Null, empty or whitespace-only names skip both lookups and reach the exception below.
        // All lookups use the trimmed name and ignore case.
        if (!string.IsNullOrWhiteSpace(name))
        {
            // An alias wins only when the trimmed text does not already parse as a ResourceKind,
            // so a real member name is never redirected by the alias table.
            if (LegacyNames.TryGetValue(name.Trim(), out var aliasKind) && !Enum.TryParse<ResourceKind>(name.Trim(), ignoreCase: true, out _))
            {
                return aliasKind;
            }
            // Enum.TryParse also accepts numeric text such as "3" and comma-joined names.
            // IsDefined rejects combinations and undefined numbers, and a defined numeric string
            // yields that raw enum value, not the legacy table entry.
            if (Enum.TryParse<ResourceKind>(name.Trim(), ignoreCase: true, out var kind) && Enum.IsDefined(kind))
            {
                return kind;
            }
        }
        throw new JsonException($"功能资源槽位 kind 的值 '{name}' 不是有效的资源名（功能段成员：{string.Join("/", LegacyValues)}）。");
    }

    /// <summary>按旧枚举数值解析（0-12 与统一枚举的功能段成员一一对应）。</summary>
    public static ResourceKind ParseNumber(long number)
    {
        // Values 0 to 12 go through the legacy table; for example, 7 returns PressureReader.
        if (number >= 0 && number < LegacyValues.Length)
        {
            return LegacyValues[number];
        }
        // Any other number is accepted only if it fits in int and casts to a defined ResourceKind,
        // so it is taken as a raw unified value. The range check keeps the narrowing cast from
        // wrapping.
        if (number >= int.MinValue && number <= int.MaxValue && Enum.IsDefined((ResourceKind)(int)number))
        {
            return (ResourceKind)(int)number;
        }
        throw new JsonException($"功能资源槽位 kind 的数值 {number} 无法映射（旧枚举有效范围 0~{LegacyValues.Length - 1}，功能段成员名：{string.Join("/", LegacyValues)}）。");
    }

    /// <summary>写回旧格式：功能段成员的数值（与 v3.9.0 磁盘格式一致）。</summary>
    public static long ToLegacyNumber(ResourceKind kind)
    {
        // A linear search returns the first matching index, which is the inverse of ParseNumber
        // for table members. A kind outside the table cannot be written and throws.
        for (var i = 0; i < LegacyValues.Length; i++)
        {
            if (LegacyValues[i] == kind)
            {
                return i;
            }
        }
        throw new JsonException($"资源种类 {kind} 不属于功能资源段，不能写入功能槽位 kind（功能段成员：{string.Join("/", LegacyValues)}）。");
    }
}

/// <summary>
/// Newtonsoft.Json 转换器（EqpConfig 当前的序列化器）：旧枚举成员名/数值 ⇄ 统一枚举。
/// </summary>
public sealed class FunctionalSlotKindNewtonsoftConverter : Newtonsoft.Json.JsonConverter
{
    public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object? value, Newtonsoft.Json.JsonSerializer serializer)
    {
        if (value is ResourceKind kind)
        {
            // Kinds outside the legacy table make ToLegacyNumber throw JsonException here; a value
            // that is not a ResourceKind is written as null.
            writer.WriteValue(FunctionalSlotKindCompat.ToLegacyNumber(kind));
        }
        else
        {
            writer.WriteNull();
        }
    }

    public override object? ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object? existingValue, Newtonsoft.Json.JsonSerializer serializer)
    {
        switch (reader.TokenType)
        {
            case Newtonsoft.Json.JsonToken.String:
                return FunctionalSlotKindCompat.ParseName(reader.Value as string ?? string.Empty);
            case Newtonsoft.Json.JsonToken.Integer:
                return FunctionalSlotKindCompat.ParseNumber(Convert.ToInt64(reader.Value, System.Globalization.CultureInfo.InvariantCulture));
            case Newtonsoft.Json.JsonToken.Null:
                return ResourceKind.AxisMotion;
            default:
                throw new Newtonsoft.Json.JsonSerializationException($"功能资源槽位 kind 的 JSON 形态非法（{reader.TokenType}），应为字符串名或数字。");
        }
    }

    public override bool CanConvert(Type objectType) => objectType == typeof(ResourceKind);
}

/// <summary>
/// System.Text.Json 转换器（TcpIp Command/Response 当前的序列化器）：旧枚举成员名/数值 ⇄ 统一枚举。
/// </summary>
public sealed class FunctionalSlotKindSystemTextJsonConverter : JsonConverter<ResourceKind>
{
    public override ResourceKind Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.String:
                return FunctionalSlotKindCompat.ParseName(reader.GetString() ?? string.Empty);
            case JsonTokenType.Number:
                // TryGetInt64 fails for fractions and for values outside the long range, so these
                // are rejected before ParseNumber is called.
                if (!reader.TryGetInt64(out var number))
                {
                    throw new JsonException($"功能资源槽位 kind 的数值不是整数（{number}）。");
                }
                return FunctionalSlotKindCompat.ParseNumber(number);
            case JsonTokenType.Null:
                return ResourceKind.AxisMotion;
            default:
                throw new JsonException($"功能资源槽位 kind 的 JSON 形态非法（{reader.TokenType}），应为字符串名或数字。");
        }
    }

    public override void Write(Utf8JsonWriter writer, ResourceKind value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());
}
