/*
 * Maps the five supported live-object interfaces to their hardware resource kind;
 * ResourceSlots.Create uses it to infer a kind and to reject unsupported types.
 */
using BRAVANIA.Core.Hardware;
using BRAVANIA.Motion.Abstractions;

namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// 受支持的资源槽位底层接口与资源 Kind 静态对照表。
/// 仅供编目解析时校验；插件代码只使用 <see cref="ResourceSlot{T}"/> 句柄与 <see cref="ResourceSlotOperations"/> 门面。
/// </summary>
public static class ResourceSlotKinds
{
    /// <summary>按申报类型取得槽位对应的资源 Kind。</summary>
    /// <param name="slotType">插件申报槽位时使用的类型。</param>
    /// <param name="kind">输出申报类型对应的资源类型。</param>
    /// <returns>当前申报类型是否受支持。</returns>
    public static bool TryGet(Type slotType, out HardwareResourceKeyKind kind)
    {
        // Assigned first so the false path still sets the out value. The checks use exact type
        // equality, so a class that implements IDigitalOutput, or an interface derived from it,
        // returns false.
        kind = default;
        if (slotType == typeof(IDigitalOutput)) { kind = HardwareResourceKeyKind.DigitalOutput; return true; }
        if (slotType == typeof(IDigitalInput)) { kind = HardwareResourceKeyKind.DigitalInput; return true; }
        if (slotType == typeof(IAnalogInput)) { kind = HardwareResourceKeyKind.AnalogInput; return true; }
        if (slotType == typeof(IAnalogOutput)) { kind = HardwareResourceKeyKind.AnalogOutput; return true; }
        if (slotType == typeof(IMotionAxis)) { kind = HardwareResourceKeyKind.Motion; return true; }

        return false;
    }
}
