/*
 * Configuration for one component: its name, a type key, hardware and functional slot lists, and
 * an Extra map of raw JSON values.
 */
using System.Text.Json;

namespace BRAVANIA.Equipment.Cfg;

/// <summary>
/// 模块内的一个硬件组件：名称、组件类型（<c>EqpComponentTypes</c> 键）与其槽位。
/// </summary>
public sealed class ComponentOptions
{
    public string Name { get; set; } = string.Empty;

    public string Type { get; set; } = string.Empty;

    public List<HardwareSlotOptions> HardwareSlots { get; set; } = [];

    public List<FunctionalSlotOptions> FunctionalSlots { get; set; } = [];

    public Dictionary<string, JsonElement> Extra { get; set; } = [];
}
