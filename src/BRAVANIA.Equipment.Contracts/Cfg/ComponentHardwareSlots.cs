using System.Globalization;
using System.Text.Json;
using Newtonsoft.Json;
using BRAVANIA.Core.Resources;

namespace BRAVANIA.Equipment.Cfg;

/// <summary>
/// Component hardware inventory helpers. Each component owns the values declared by its catalog type.
/// </summary>
public static class ComponentHardwareSlots
{
   /// <summary>Projects configured slot bindings; absent/invalid values are ignored because Setup validation owns readiness.</summary>
   public static ComponentHardwareBindings ResolveBindings(ComponentOptions component)
   {
      ArgumentNullException.ThrowIfNull(component);

      List<int> axes = [];
      List<int> inputs = [];
      List<int> outputs = [];
      List<int> analogInputs = [];
      List<int> analogOutputs = [];
      List<string> tcps = [];

      // Slot order sets list order. Only the first occurrence of a repeated value is kept.
      foreach (HardwareSlotOptions slot in component.HardwareSlots)
      {
         AddRuntimeBinding(slot, axes, inputs, outputs, analogInputs, analogOutputs, tcps);
      }

      return new ComponentHardwareBindings(axes, inputs, outputs, analogInputs, analogOutputs, tcps);
   }

   /// <summary>Counts slots that currently have a bound value.</summary>
   public static int CountBindings(ComponentOptions component)
   {
      ArgumentNullException.ThrowIfNull(component);
      return component.HardwareSlots.Count(slot => !string.IsNullOrWhiteSpace(slot.BoundValue));
   }

   /// <summary>
   /// Adds registry-defined hardware slots that are absent by stable key. Existing values and customized
   /// slots are preserved, which lets new inventory be backfilled without overwriting operator bindings.
   /// </summary>
   public static bool EnsureTemplateSlots(ComponentOptions component, IEnumerable<HardwareSlotOptions> templates)
   {
      ArgumentNullException.ThrowIfNull(component);
      ArgumentNullException.ThrowIfNull(templates);

      var added = false;
      // Keys compare case-insensitively, as in the functional-slot version, so an operator slot
      // whose key differs only in case from the template keeps the template out.
      var existing = new HashSet<string>(
         component.HardwareSlots.Where(slot => !string.IsNullOrWhiteSpace(slot.Key)).Select(slot => slot.Key),
         StringComparer.OrdinalIgnoreCase);
      foreach (HardwareSlotOptions template in templates)
      {
         if (template is null || string.IsNullOrWhiteSpace(template.Key) || !existing.Add(template.Key))
         {
            continue;
         }

         component.HardwareSlots.Add(Clone(template));
         added = true;
      }

      return added;
   }

   public static HardwareSlotOptions Clone(HardwareSlotOptions source)
   {
      ArgumentNullException.ThrowIfNull(source);

      // A new Id keeps the copy distinct from the template. BoundValue is copied, so any default
      // binding in the template carries over.
      return new HardwareSlotOptions
      {
         Id = Guid.NewGuid(),
         Key = source.Key,
         Name = source.Name,
         Kind = source.Kind,
         Required = source.Required,
         BoundValue = source.BoundValue,
      };
   }


   private static void AddRuntimeBinding(
      HardwareSlotOptions slot,
      ICollection<int> axes,
      ICollection<int> inputs,
      ICollection<int> outputs,
      ICollection<int> analogInputs,
      ICollection<int> analogOutputs,
      ICollection<string> tcps)
   {
      // Trimming first means " 3 " binds ordinal 3 and a TCP name is stored without surrounding
      // spaces.
      string? value = slot.BoundValue?.Trim();
      if (string.IsNullOrWhiteSpace(value))
      {
         return;
      }

      // TCP bindings are transport-provider names, not device ordinals.
      if (slot.Kind == HardwareSlotKind.Tcp)
      {
         AddUnique(tcps, value, StringComparer.OrdinalIgnoreCase);
         return;
      }

      // Non-integers and negatives are dropped without error. For example, "1.5", "abc" and "-1"
      // add nothing. Parsing uses the invariant culture, so the result does not depend on the
      // machine locale.
      if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number) || number < 0)
      {
         return;
      }

      // Tcp was handled above. Any other kind with no case here binds nothing.
      switch (slot.Kind)
      {
         case HardwareSlotKind.Axis:
            AddUnique(axes, number);
            break;
         case HardwareSlotKind.Di:
            AddUnique(inputs, number);
            break;
         case HardwareSlotKind.Do:
            AddUnique(outputs, number);
            break;
         case HardwareSlotKind.Ai:
            AddUnique(analogInputs, number);
            break;
         case HardwareSlotKind.Ao:
            AddUnique(analogOutputs, number);
            break;
      }
   }

   private static void AddUnique<T>(ICollection<T> values, T value)
   {
      if (!values.Contains(value))
      {
         values.Add(value);
      }
   }

   /// <summary>
   /// "Plc" and "plc" give one entry, and the spelling seen first is kept.
   /// </summary>
   private static void AddUnique(ICollection<string> values, string value, StringComparer comparer)
   {
      if (!values.Contains(value, comparer))
      {
         values.Add(value);
      }
   }
}

/// <summary>Concrete hardware values owned by one configured component.</summary>
public sealed record ComponentHardwareBindings(
   IReadOnlyList<int> AxisNumbers,
   IReadOnlyList<int> InputPoints,
   IReadOnlyList<int> OutputPoints,
   IReadOnlyList<int> AnalogInputChannels,
   IReadOnlyList<int> AnalogOutputChannels,
   IReadOnlyList<string> TcpNames)
{
   /// <summary>
   /// A single shared instance holding six empty lists.
   /// </summary>
   public static ComponentHardwareBindings Empty { get; } = new([], [], [], [], [], []);
}

/// <summary>Persisted label for one bound starter or custom hardware value.</summary>
public sealed class HardwareSlotOptions
{
   [JsonProperty("id")]
   [System.Text.Json.Serialization.JsonPropertyName("id")]
   public Guid Id { get; set; }

   public string Key { get; set; } = string.Empty;

   public string Name { get; set; } = string.Empty;

   /// <summary>
   /// System.Text.Json writes Kind by member name, so renaming a member changes persisted data.
   /// </summary>
   [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter<HardwareSlotKind>))]
   public HardwareSlotKind Kind { get; set; } = HardwareSlotKind.Axis;

   public bool Required { get; set; }

   /// <summary>Current runtime value selected by setup: axis/ordinal text or TCP name.</summary>
   public string? BoundValue { get; set; }
}

/// <summary>Hardware value categories available to component setup.</summary>
public enum HardwareSlotKind
{
   /// <summary>
   /// Member names also form the fallback placeholder key "{Kind}_{slot}", such as "Di_3". Renaming
   /// one breaks lookups by that key.
   /// </summary>
   Axis,
   Di,
   Do,
   Ai,
   Ao,
   Tcp,
}
