using BRAVANIA.Equipment.Abstractions;
using BRAVANIA.Motion.Models;
using BRAVANIA.Core.Models;

namespace BRAVANIA.Motion.Abstractions;

/// <summary>数字输入端点。</summary>
public interface IDigitalInput
{
    /// <summary>读取当前输入值。</summary>
    bool Read();

    /// <summary>等待输入到达 <paramref name="expected"/>；超时前到达返回 true，超时返回 false。</summary>
    Task<bool> WaitAsync(bool expected, int timeoutMs, CancellationToken cancellationToken);
}

/// <summary>数字输出端点。</summary>
public interface IDigitalOutput
{
    /// <summary>硬件身份名。</summary>
    string Name { get; }

    /// <summary>写入输出；硬件拒绝写入时返回 false。</summary>
    bool Set(bool value);

    /// <summary>读取输出回读值。</summary>
    bool Read();
}

/// <summary>模拟输入端点。</summary>
public interface IAnalogInput
{
    /// <summary>读取当前模拟量。</summary>
    double Read();
}

/// <summary>模拟输出端点。</summary>
public interface IAnalogOutput
{
    /// <summary>硬件身份名。</summary>
    string Name { get; }

    /// <summary>写入模拟量；硬件拒绝写入时返回 false。</summary>
    bool Set(double value);
}

/// <summary>运动轴端点。</summary>
public interface IMotionAxis;

/// <summary>端口端点类型标记（<c>Port&lt;TKind&gt;</c> 的类型参数）。</summary>
public interface IEndpointKind;

/// <summary>数字输入端口类型。</summary>
public sealed class Di : IEndpointKind;

/// <summary>数字输出端口类型。</summary>
public sealed class Do : IEndpointKind;

/// <summary>模拟输入端口类型。</summary>
public sealed class Ai : IEndpointKind;

/// <summary>模拟输出端口类型。</summary>
public sealed class Ao : IEndpointKind;

/// <summary>
/// 硬件资源表：部件按端口资源键解析硬件端点（键 → 端点目录）。
/// </summary>
public interface IHardwareHandleTable : IEndpointDirectory;

/// <summary>
/// 点位目录：由调用方提供，按键查询点位定义与修订。
/// </summary>
public interface IPointCatalog
{
    /// <summary>按点位键查找点位定义；未发布时返回 null。</summary>
    PointDef? FindDef(string key);

    /// <summary>按修订标识取得点位修订；不存在时返回 null。</summary>
    PointItem? GetRevision(Guid revisionId);

    /// <summary>取得点位当前修订标识。</summary>
    bool TryGetCurrentRevision(Guid pointId, out Guid revisionId);
}
