/*
 * Extension methods that let plugin code read and drive bound slots without unwrapping them. Each
 * method goes through ResourceSlot.Require, which throws InvalidOperationException naming the slot
 * path when the slot is unbound or holds an object of the wrong type. Writes add a second throw
 * when the hardware call returns false, while the TryRead variants swallow both failures and
 * return null.
 */
using System.Diagnostics.CodeAnalysis;
using BRAVANIA.Motion.Abstractions;

namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// 资源槽位类型化操作门面：按槽位类型直接暴露常用的输入输出原语，插件无需自行解包。
/// 写操作调用底层导航同名方法并按布尔结果报错，读操作要求已绑定。
/// </summary>
public static class ResourceSlotOperations
{
    /// <summary>写数字输出：必须已绑定，底层拒绝写入时报清槽位路径与硬件身份。</summary>
    /// <param name="slot">数字输出槽位。</param>
    /// <param name="value">目标电平值。</param>
    public static void Set(this ResourceSlot<IDigitalOutput> slot, bool value)
    {
        var output = slot.Require("Set");
        // Require has already thrown for an unbound slot, so a false here means the output was
        // reached but refused the value.
        if (!output.Set(value))
        {
            throw new InvalidOperationException($"槽位 {slot.Path} 的数字输出写入被硬件拒绝（{output.Name}）。");
        }
    }

    /// <summary>读数字输出回读值；未绑定时与 <see cref="ResourceSlot{T}.Require"/> 共用报错语义。</summary>
    /// <param name="slot">数字输出槽位。</param>
    /// <returns>当前回读的布尔值。</returns>
    public static bool Read(this ResourceSlot<IDigitalOutput> slot)
    {
        return slot.Require("Read").Read();
    }

    /// <summary>
    /// 驱动双线圈换向点：反向点已绑定时先将另一个清零、再将一个置位，
    /// 未配置反向点时退化为单线圈驱动；前向点必须已绑定。
    /// </summary>
    /// <param name="forward">前向动作数字输出槽位。</param>
    /// <param name="reverse">反向动作数字输出槽位（可选）。</param>
    /// <param name="forwardOn">true 为前向动作，false 为反向/回位动作。</param>
    public static void DriveDualCoil(this ResourceSlot<IDigitalOutput> forward, ResourceSlot<IDigitalOutput> reverse, bool forwardOn)
    {
        // The off write comes before the on write, so this call never commands both coils on at
        // once. With forwardOn true, reverse is set false and then forward is set true. If the
        // first Set throws, the second never runs. Without a reverse slot, forwardOn false simply
        // clears forward.
        if (reverse.IsBound)
        {
            (forwardOn ? reverse : forward).Set(false);
            (forwardOn ? forward : reverse).Set(true);
        }
        else
        {
            forward.Set(forwardOn);
        }
    }

    /// <summary>读数字输入；未绑定时报错。</summary>
    /// <param name="slot">数字输入槽位。</param>
    /// <returns>当前缓存的布尔值。</returns>
    public static bool Read(this ResourceSlot<IDigitalInput> slot)
    {
        return slot.Require("Read").Read();
    }

    /// <summary>安全读数字输入：槽位未绑定或读取失败时返回 null。</summary>
    /// <param name="slot">数字输入槽位。</param>
    /// <returns>当前缓存的布尔值，或 null。</returns>
    public static bool? TryRead(this ResourceSlot<IDigitalInput> slot)
    {
        // Checked before the try, so an unbound slot returns null without an exception being built
        // and caught.
        if (!slot.IsBound)
        {
            return null;
        }

        try
        {
            // Read goes through Require, so a slot bound to the wrong type, or a failing hardware
            // read, also ends in null.
            return slot.Read();
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>异步等待数字输入到达期望值；未绑定时报错。</summary>
    /// <param name="slot">数字输入槽位。</param>
    /// <param name="expectedValue">期望的布尔值。</param>
    /// <param name="timeoutMs">等待超时时间（毫秒）。</param>
    /// <param name="cancellationToken">取消令牌。</param>
    /// <returns>等待任务，完成时给出是否在超时前到达期望值。</returns>
    public static Task<bool> WaitAsync(this ResourceSlot<IDigitalInput> slot, bool expectedValue, int timeoutMs, CancellationToken cancellationToken = default)
    {
        // The method is not async, so an unbound slot throws at the call itself rather than
        // through the returned task.
        return slot.Require("WaitAsync").WaitAsync(expectedValue, timeoutMs, cancellationToken);
    }

    /// <summary>读模拟输入；未绑定时报错。</summary>
    /// <param name="slot">模拟输入槽位。</param>
    /// <returns>当前缓存的模拟量。</returns>
    public static double Read(this ResourceSlot<IAnalogInput> slot)
    {
        return slot.Require("Read").Read();
    }

    /// <summary>安全读模拟输入：槽位未绑定或读取失败时返回 null。</summary>
    /// <param name="slot">模拟输入槽位。</param>
    /// <returns>当前缓存的模拟量，或 null。</returns>
    public static double? TryRead(this ResourceSlot<IAnalogInput> slot)
    {
        if (!slot.IsBound)
        {
            return null;
        }

        try
        {
            return slot.Read();
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>写模拟输出：必须已绑定，底层拒绝写入时报清槽位路径与硬件身份。</summary>
    /// <param name="slot">模拟输出槽位。</param>
    /// <param name="value">目标模拟量。</param>
    public static void Set(this ResourceSlot<IAnalogOutput> slot, double value)
    {
        var output = slot.Require("Set");
        if (!output.Set(value))
        {
            throw new InvalidOperationException($"槽位 {slot.Path} 的模拟输出写入被硬件拒绝（{output.Name}）。");
        }
    }
}
