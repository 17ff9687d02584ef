/*
 * Creates and wires ResourceSlot handles when the slot's interface type is only known at run time.
 * Create closes ResourceSlot<T> over that type by reflection. Bind and MarkUnbound reach the
 * internal members through ISlotAccess, so callers need only an object reference.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using BRAVANIA.Core.Hardware;

namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// 运行期资源槽位创建与类型擦除入口：按运行期类型创建 <see cref="ResourceSlot{T}"/> 句柄，
/// 并通过 <see cref="ISlotAccess"/> 完成注入与未接线登记。
/// </summary>
public static class ResourceSlots
{
    /// <summary>按活对象类型推断资源 Kind 并创建资源槽位句柄。</summary>
    public static object Create(Type liveObjectType, string path, string key, string displayName)
    {
        ArgumentNullException.ThrowIfNull(liveObjectType);
        // Inferring the kind from ResourceSlotKinds limits this overload to the five supported
        // interfaces. The overload below accepts any kind and does not check it against the type.
        if (!ResourceSlotKinds.TryGet(liveObjectType, out var kind))
        {
            throw new InvalidOperationException($"槽位不支持活对象类型 {liveObjectType.Name}。");
        }

        return Create(liveObjectType, path, key, displayName, kind);
    }

    /// <summary>按显式资源 Kind 创建槽位句柄。</summary>
    public static object Create(Type liveObjectType, string path, string key, string displayName, HardwareResourceKeyKind kind)
    {
        ArgumentNullException.ThrowIfNull(liveObjectType);
        var closedType = typeof(ResourceSlot<>).MakeGenericType(liveObjectType);
        // NonPublic is needed because the ResourceSlot constructor is internal. The argument array
        // must stay in the constructor's order: path, key, display name, kind.
        return Activator.CreateInstance(closedType, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, args: [path, key, displayName, kind], culture: null)
            ?? throw new InvalidOperationException($"无法创建槽位 {path}。");
    }

    /// <summary>注入资源导航；对象不是资源槽位时报错。</summary>
    public static void Bind(object slot, object endpoint, string resourceKey)
    {
        ArgumentNullException.ThrowIfNull(slot);
        ArgumentNullException.ThrowIfNull(endpoint);
        if (slot is ISlotAccess access)
        {
            // Forwards to ResourceSlot.Bind, which trims the resource key, marks the slot bound
            // and clears the unbound reason.
            access.Bind(endpoint, resourceKey);
            return;
        }

        throw new InvalidOperationException($"对象 {slot.GetType().Name} 不是资源槽位。");
    }

    /// <summary>记录未接线原因，供 <see cref="ResourceSlot{T}.Require"/> 在访问时报清。</summary>
    public static void MarkUnbound(object slot, string? reason)
    {
        ArgumentNullException.ThrowIfNull(slot);
        if (slot is ISlotAccess access)
        {
            // The reason is passed on as given; MarkUnbound also drops any endpoint and bound key
            // left over from an earlier Bind.
            access.MarkUnbound(reason!);
            return;
        }

        throw new InvalidOperationException($"对象 {slot.GetType().Name} 不是资源槽位。");
    }
}
