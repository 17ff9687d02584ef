/*
 * Fluent builder that writes extra values into a component's options, turning each value into a
 * JSON element so any type can be stored under a string key.
 */
using System.Text.Json;
using BRAVANIA.Equipment.Cfg;

namespace BRAVANIA.Plugin.SDK.Hardware;

public sealed class ComponentDslBuilder
{
    private readonly ComponentOptions _component;

    internal ComponentDslBuilder(ComponentOptions component)
    {
        _component = component;
    }

    public ComponentDslBuilder Extra<T>(string key, T value)
    {
        // Null, empty or whitespace keys are silently skipped, and a repeated key overwrites the
        // earlier value.
        if (!string.IsNullOrWhiteSpace(key))
        {
            _component.Extra[key] = JsonSerializer.SerializeToElement(value);
        }

        return this;
    }
}
