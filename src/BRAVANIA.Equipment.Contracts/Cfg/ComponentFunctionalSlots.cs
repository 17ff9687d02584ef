using System.Text.Json;
using Newtonsoft.Json;
using BRAVANIA.Core.Resources;

namespace BRAVANIA.Equipment.Cfg;

/// <summary>
/// Functional slots of one hardware component. Slots declare the role an instance must fill
/// and the model it is validated against.
/// </summary>
public static class ComponentFunctionalSlots
{
    /// <summary>
    /// Adds only templates whose key is not already on the component. Returns true if at least one
    /// slot was appended, so callers know the component changed.
    /// </summary>
    public static bool EnsureTemplateSlots(ComponentOptions component, IEnumerable<FunctionalSlotOptions> templates)
    {
        ArgumentNullException.ThrowIfNull(component);
        ArgumentNullException.ThrowIfNull(templates);

        var added = false;
        // Keys match case-insensitively, so "Clamp" and "clamp" count as the same slot. Existing
        // slots with blank keys never block a template.
        var existing = new HashSet<string>(component.FunctionalSlots
            .Where(slot => !string.IsNullOrWhiteSpace(slot.Key)).Select(slot => slot.Key), StringComparer.OrdinalIgnoreCase);

        foreach (var template in templates)
        {
            // Add returns false for a key already seen, so a key repeated within the templates is
            // also added only once, and the first one wins.
            if (template is null || string.IsNullOrWhiteSpace(template.Key) || !existing.Add(template.Key))
            {
                continue;
            }

            component.FunctionalSlots.Add(Clone(template));
            added = true;
        }

        return added;
    }

    /// <summary>
    /// Gives the copy a new Id so it never shares identity with the template. The dictionaries are
    /// new, but their JsonElement values are the same instances. Building the dictionary throws if
    /// the source holds two keys that differ only in case.
    /// </summary>
    public static FunctionalSlotOptions Clone(FunctionalSlotOptions source)
    {
        ArgumentNullException.ThrowIfNull(source);
        return new FunctionalSlotOptions
        {
            Id = Guid.NewGuid(),
            Key = source.Key,
            Name = source.Name,
            Kind = source.Kind,
            Required = source.Required,
            ModelId = source.ModelId,
            Bindings = new Dictionary<string, JsonElement>(source.Bindings, StringComparer.OrdinalIgnoreCase),
            Parameters = new Dictionary<string, JsonElement>(source.Parameters, StringComparer.OrdinalIgnoreCase),
        };
    }
}

/// <summary>One functional slot of a component.</summary>
public sealed class FunctionalSlotOptions
{
    [JsonProperty("id")]
    [System.Text.Json.Serialization.JsonPropertyName("id")]
    public Guid Id { get; set; }

    public string Key { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    /// <summary>The functional role an instance fills.</summary>
    public ResourceKind Kind { get; set; } = ResourceKind.Custom;

    public bool Required { get; set; }

    /// <summary>Required driver model id.</summary>
    public string? ModelId { get; set; }

    /// <summary>Support bindings per adapter as raw JSON, interpreted by the binding provider.</summary>
    public Dictionary<string, System.Text.Json.JsonElement> Bindings { get; set; } = [];

    /// <summary>Device binding parameters as raw JSON.</summary>
    public Dictionary<string, System.Text.Json.JsonElement> Parameters { get; set; } = [];
}
