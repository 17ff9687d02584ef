using System.Text.RegularExpressions;
using BRAVANIA.Core.Resources;
using BRAVANIA.Equipment.Cfg;

namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>
/// Substitutes <c>$slot://</c> placeholders in monitor rule JSON templates with registered <see cref="ResourceRef"/> values.
/// </summary>
public static partial class MonitorRuleTemplatePlaceholders
{
   // Matches one slot placeholder and keeps station/module/component/kind/slot as separate named capture groups.
   [GeneratedRegex("\\$slot://(?<station>[^/\"]+)/(?<module>[^/\"]+)/(?<component>[^/\"]+)/(?<kind>di|do|ai|ao|axis|tcp):(?<slot>[^\"\\\\]+)", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
   private static partial Regex PlaceholderPattern();

   // Resolves known hardware-slot placeholders; any unresolved occurrences are returned separately for validation.
   public static string Resolve(string templateJson, EquipmentOptions equipment, out IReadOnlyList<string> unresolved)
   {
      ArgumentNullException.ThrowIfNull(templateJson);
      ArgumentNullException.ThrowIfNull(equipment);

      List<string> missing = [];
      string resolved = PlaceholderPattern().Replace(templateJson, match =>
      {
         if (TryResolveSlot(
            equipment,
            match.Groups["station"].Value,
            match.Groups["module"].Value,
            match.Groups["component"].Value,
            match.Groups["kind"].Value,
            match.Groups["slot"].Value,
            out ResourceRef reference))
         {
            return reference.ToString();
         }

         // Ordinal comparison reports the same placeholder text once, however often it appears,
         // while texts differing only in case are reported separately.
         if (!missing.Contains(match.Value, StringComparer.Ordinal))
         {
            missing.Add(match.Value);
         }

         // Returning the matched text leaves the placeholder in the JSON, where the caller can
         // still find it.
         return match.Value;
      });

      unresolved = missing;
      return resolved;
   }

   // Locates the first matching hardware slot by kind and by key or kind-prefixed key.
   private static bool TryResolveSlot(
      EquipmentOptions equipment,
      string stationKey,
      string moduleKey,
      string componentName,
      string kindToken,
      string slotKey,
      out ResourceRef reference)
   {
      // The default is set up front because every return path must assign the out value.
      reference = default;
      if (!TryMapKind(kindToken, out HardwareSlotKind slotKind, out ResourceKind resourceKind))
      {
         return false;
      }

      // Components are matched on Name, not Key. Matching slots from every station, module and
      // component are gathered in configuration order, so the first one found wins later.
      List<HardwareSlotOptions> candidates = equipment.Stations
         .Where(station => KeyEquals(station.Key, stationKey))
         .SelectMany(station => station.Modules)
         .Where(module => KeyEquals(module.Key, moduleKey))
         .SelectMany(module => module.Components)
         .Where(component => KeyEquals(component.Name, componentName))
         .SelectMany(component => component.HardwareSlots)
         .Where(candidate => candidate.Kind == slotKind)
         .ToList();

      // An exact key wins. Otherwise the enum name is prefixed, so kind Di with slot key start
      // also matches a slot keyed Di_start, compared case-insensitively.
      HardwareSlotOptions? slot = candidates.FirstOrDefault(candidate => KeyEquals(candidate.Key, slotKey))
         ?? candidates.FirstOrDefault(candidate => KeyEquals(candidate.Key, $"{slotKind}_{slotKey}"));
      // The reference is built from the slot Id, so a slot whose Id is Guid.Empty counts as
      // unresolved.
      if (slot is null || slot.Id == Guid.Empty)
      {
         return false;
      }

      reference = new ResourceRef(resourceKind, slot.Id);
      return true;
   }

   // Placeholder path keys are case-insensitive and tolerate surrounding whitespace.
   private static bool KeyEquals(string? left, string right)
   {
      // A null configured key trims to null and never equals the non-null placeholder segment.
      return string.Equals(left?.Trim(), right.Trim(), StringComparison.OrdinalIgnoreCase);
   }

   // Maps placeholder abbreviations to equipment slot kind and registered resource kind.
   private static bool TryMapKind(string kindToken, out HardwareSlotKind slotKind, out ResourceKind resourceKind)
   {
      // Lower-casing lets tokens such as DI or Axis map, in line with the regex's IgnoreCase
      // option.
      switch (kindToken.ToLowerInvariant())
      {
         case "di": slotKind = HardwareSlotKind.Di; resourceKind = ResourceKind.DigitalInput; return true;
         case "do": slotKind = HardwareSlotKind.Do; resourceKind = ResourceKind.DigitalOutput; return true;
         case "ai": slotKind = HardwareSlotKind.Ai; resourceKind = ResourceKind.AnalogInput; return true;
         case "ao": slotKind = HardwareSlotKind.Ao; resourceKind = ResourceKind.AnalogOutput; return true;
         case "axis": slotKind = HardwareSlotKind.Axis; resourceKind = ResourceKind.MotionAxis; return true;
         case "tcp": slotKind = HardwareSlotKind.Tcp; resourceKind = ResourceKind.Tcp; return true;
         default:
            slotKind = HardwareSlotKind.Axis;
            resourceKind = default;
            return false;
      }
   }
}
