/*
 * Extension methods give each port kind its own read, write and wait operations. Each one first
 * calls RequireEndpoint to get the bound endpoint as the matching hardware interface, then
 * forwards the call, and a write that returns false is turned into an exception. The TryRead
 * variants return null in the cases where the plain reads would throw.
 */
using BRAVANIA.Motion.Abstractions;

namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// 框架内置端口的类型安全操作。扩展方法按类型解析，端口必须先绑定；
/// 类型或绑定错误会直接抛出异常。
/// </summary>
public static class PortOperations
{
    /// <summary>数字输出写入。</summary>
    public static void Set(this Port<Do> port, bool value)
    {
        var endpoint = port.RequireEndpoint<IDigitalOutput>("Set");
        if (!endpoint.Set(value))
        {
            throw new InvalidOperationException($"端口 {port.Path} 的数字输出写入被硬件拒绝（{endpoint.Name}）。");
        }
    }

    /// <summary>读取绑定的数字输出回读值。只用于回读或编排，不能替代传感器反馈。</summary>
    public static bool Read(this Port<Do> port)
        => port.RequireEndpoint<IDigitalOutput>("Read").Read();

    /// <summary>双线圈电磁阀互斥驱动：同一时刻只保留一个端口输出。</summary>
    public static void DriveDualCoil(this Port<Do> forward, Port<Do> reverse, bool forwardOn)
    {
        // With both coils bound, the active coil is switched off before the other is switched on,
        // so both are never driven on together; forwardOn = true sets reverse to false, then
        // forward to true. If the first write throws, the second does not run. With reverse
        // unbound, only forward is set, to forwardOn.
        if (reverse.IsBound)
        {
            Set(forwardOn ? reverse : forward, false);
            Set(forwardOn ? forward : reverse, true);
            return;
        }

        Set(forward, forwardOn);
    }

    /// <summary>数字输入读取。</summary>
    public static bool Read(this Port<Di> port)
        => port.RequireEndpoint<IDigitalInput>("Read").Read();

    /// <summary>若端口已绑定则读取真实输入；读取失败不会视为 true。</summary>
    public static bool? TryRead(this Port<Di> port)
    {
        if (!port.IsBound)
        {
            return null;
        }

        // Null covers both the unbound case and any exception from Read, including a type
        // mismatch, so callers can tell a missing value from a real false.
        try
        {
            return port.Read();
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>等待数字输入到达指定值。</summary>
    public static Task<bool> WaitAsync(this Port<Di> port, bool expectedValue, int timeoutMs, CancellationToken cancellationToken = default)
        => port.RequireEndpoint<IDigitalInput>("WaitAsync").WaitAsync(expectedValue, timeoutMs, cancellationToken);

    /// <summary>模拟输入读取。</summary>
    public static double Read(this Port<Ai> port)
        => port.RequireEndpoint<IAnalogInput>("Read").Read();

    /// <summary>若端口已绑定则读取真实模拟输入；失败时返回 null。</summary>
    public static double? TryRead(this Port<Ai> port)
    {
        if (!port.IsBound)
        {
            return null;
        }

        try
        {
            return port.Read();
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>模拟输出写入。</summary>
    public static void Set(this Port<Ao> port, double value)
    {
        var endpoint = port.RequireEndpoint<IAnalogOutput>("Set");
        if (!endpoint.Set(value))
        {
            throw new InvalidOperationException($"端口 {port.Path} 的模拟输出写入被硬件拒绝（{endpoint.Name}）。");
        }
    }
}
