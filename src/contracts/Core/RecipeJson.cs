/*
 * Converts trees of recipe nodes to and from indented JSON by walking IRecipeNode metadata rather
 * than reflecting over properties. Serialize writes each non-read-only item under its key, then
 * recurses into each part as a nested object. Populate parses text and fills an existing node in
 * place. It rejects unknown, read-only or missing fields and out-of-range values with a
 * JsonException whose message carries a dotted path such as a.b.Flow. Clone chains the two through
 * a fresh instance from a factory, so a copy passes through the same validation both ways.
 */
using System.Text;
using System.Text.Json;

namespace BRAVANIA.Equipment.Recipes;

public static class RecipeJson
{
    public static string Serialize(IRecipeNode recipe)
    {
        ArgumentNullException.ThrowIfNull(recipe);
        using var stream = new MemoryStream();
        // The writer is disposed, flushing its buffer, when this block ends and before the stream
        // is read; reading inside the block could return incomplete JSON.
        using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
        {
            WriteNode(writer, recipe);
        }
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    public static void Populate(IRecipeNode recipe, string json)
    {
        ArgumentNullException.ThrowIfNull(recipe);
        ArgumentException.ThrowIfNullOrWhiteSpace(json);
        using var document = JsonDocument.Parse(json);
        PopulateNode(recipe, document.RootElement, string.Empty);
    }

    /// <summary>
    /// The factory must produce a node with the same item and part layout as the source, otherwise
    /// Populate throws on unknown or missing keys.
    /// </summary>
    public static IRecipeNode Clone(IRecipeNode recipe, Func<IRecipeNode> factory)
    {
        ArgumentNullException.ThrowIfNull(recipe);
        ArgumentNullException.ThrowIfNull(factory);
        var clone = factory();
        Populate(clone, Serialize(recipe));
        return clone;
    }

    private static void WriteNode(Utf8JsonWriter writer, IRecipeNode node)
    {
        writer.WriteStartObject();
        for (var index = 0; index < node.RecipeItems.Count; index++)
        {
            var item = node.RecipeItems[index];
            if (item.ReadOnly)
            {
                continue;
            }
            var value = node.GetRecipeItem(index);
            // Values are range-checked on the way out as well, so serializing a node that holds,
            // for example, a negative Flow throws instead of writing an invalid file.
            ValidateValue(item, value, item.Key);
            writer.WritePropertyName(item.Key);
            JsonSerializer.Serialize(writer, value, item.ValueType);
        }
        for (var index = 0; index < node.RecipeParts.Count; index++)
        {
            writer.WritePropertyName(node.RecipeParts[index].Key);
            WriteNode(writer, node.GetRecipePart(index));
        }
        writer.WriteEndObject();
    }

    private static void PopulateNode(IRecipeNode node, JsonElement json, string path)
    {
        if (json.ValueKind != JsonValueKind.Object)
        {
            throw new JsonException($"配方节点 {DisplayPath(path)} 必须是 JSON 对象。");
        }

        // These map keys to indexes; ToDictionary throws ArgumentException if two items or two
        // parts share a key, and keys match case-sensitively.
        var items = node.RecipeItems.Select((item, index) => (item, index)).ToDictionary(pair => pair.item.Key, pair => pair.index, StringComparer.Ordinal);
        var parts = node.RecipeParts.Select((part, index) => (part, index)).ToDictionary(pair => pair.part.Key, pair => pair.index, StringComparer.Ordinal);
        var populatedItems = new HashSet<int>();
        var populatedParts = new HashSet<int>();

        foreach (var property in json.EnumerateObject())
        {
            if (items.TryGetValue(property.Name, out var itemIndex))
            {
                var item = node.RecipeItems[itemIndex];
                if (item.ReadOnly)
                {
                    throw new JsonException($"配方字段 {Join(path, item.Key)} 是只读项，不能从文件写入。");
                }
                try
                {
                    // The raw JsonElement is handed to the node, which converts it through
                    // RecipeValue, and the stored value is then read back for validation. A value
                    // that fails the range check has therefore already been assigned by the time
                    // the exception is raised.
                    node.SetRecipeItem(itemIndex, property.Value);
                    ValidateValue(item, node.GetRecipeItem(itemIndex), Join(path, item.Key));
                }
                catch (JsonException)
                {
                    throw;
                }
                catch (Exception ex) when (ex is InvalidCastException or FormatException or OverflowException or InvalidOperationException)
                {
                    throw new JsonException($"配方字段 {Join(path, item.Key)} 的值或类型无效。", ex);
                }
                populatedItems.Add(itemIndex);
                continue;
            }
            if (parts.TryGetValue(property.Name, out var partIndex))
            {
                PopulateNode(node.GetRecipePart(partIndex), property.Value, Join(path, property.Name));
                populatedParts.Add(partIndex);
                continue;
            }
            throw new JsonException($"当前整机配方不支持字段 {Join(path, property.Name)}。");
        }

        // Read-only items are exempt because they can never come from the file, and optional items
        // that are absent keep their current values.
        for (var index = 0; index < node.RecipeItems.Count; index++)
        {
            var item = node.RecipeItems[index];
            if (item.Required && !item.ReadOnly && !populatedItems.Contains(index))
            {
                throw new JsonException($"当前整机配方缺少字段 {Join(path, item.Key)}。");
            }
        }
        // Every part must appear in the JSON, even one whose items are all optional.
        for (var index = 0; index < node.RecipeParts.Count; index++)
        {
            if (!populatedParts.Contains(index))
            {
                throw new JsonException($"当前整机配方缺少 Part {Join(path, node.RecipeParts[index].Key)}。");
            }
        }
    }

    private static string Join(string path, string key)
    {
        return string.IsNullOrEmpty(path) ? key : $"{path}.{key}";
    }

    private static string DisplayPath(string path)
    {
        return string.IsNullOrEmpty(path) ? "根" : path;
    }

    /// <summary>
    /// Null passes only for a non-required item, and an item without bounds skips conversion, which
    /// lets bool values through. Bounds are inclusive: with Min 0, a value of 0 passes and -1 fails
    /// the minimum check.
    /// </summary>
    private static void ValidateValue(RecipeItemInfo item, object? value, string path)
    {
        if (value is null)
        {
            if (item.Required)
            {
                throw new JsonException($"配方字段 {path} 不能为空。");
            }
            return;
        }
        if (item.Min is null && item.Max is null)
        {
            return;
        }
        double number;
        try
        {
            number = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception ex) when (ex is InvalidCastException or FormatException or OverflowException)
        {
            throw new JsonException($"带范围的配方字段 {path} 必须是数值。", ex);
        }
        if (item.Min is { } min && number < min)
        {
            throw new JsonException($"配方字段 {path}={number} 小于最小值 {min}。");
        }
        if (item.Max is { } max && number > max)
        {
            throw new JsonException($"配方字段 {path}={number} 大于最大值 {max}。");
        }
    }
}
