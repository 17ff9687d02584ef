/*
 * Holds the part hierarchy built from given roots and indexes each part by Path, ignoring case.
 * Every indexed part is attached to this tree. The tree also owns the lock, the hardware table and
 * communication service, and the retired flag that all its parts consult. PrepareResources must
 * run before any part can initialize. Retire ends the tree for good, and only when no part has a
 * command in flight.
 */
using System.Linq;

namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// 设备对象树。
/// Parent/Children 表达部件的树状组成关系。
/// Path 是树中部件的引用键（忽略大小写）；空 Path 的部件不登记，重复 Path 抛出。
/// </summary>
public sealed class PartTree
{
    /// <summary>
    /// 硬件资源表与通信服务准备好后为 true。
    /// </summary>
    private bool _resourcesAvailable;

    /// <summary>
    /// 资源准备、部件初始化、命令登记与退出运行共享的锁。
    /// </summary>
    internal object InitializationGate { get; } = new();
    /// <summary>
    /// Set once by PrepareResources and read by PartBase through its Hardware property.
    /// </summary>
    internal BRAVANIA.Motion.Abstractions.IHardwareHandleTable? Hardware { get; private set; }
    internal BRAVANIA.Core.Abstractions.ICommService? Communication { get; private set; }

    internal void PrepareResources(
        BRAVANIA.Motion.Abstractions.IHardwareHandleTable hardware,
        BRAVANIA.Core.Abstractions.ICommService communication)
    {
        lock (InitializationGate)
        {
            // A second call is ignored and keeps the first hardware table and communication
            // service.
            if (_resourcesAvailable) return;
            if (!IsCurrent) throw new InvalidOperationException("设备树已退出运行。");
            Hardware = hardware;
            Communication = communication;
            _resourcesAvailable = true;
        }
    }

    /// <summary>
    /// Takes no lock itself; PartBase.EnsureInitialized calls it while already holding the gate.
    /// </summary>
    internal void EnsureResourcesAvailable()
    {
        if (!IsCurrent) throw new InvalidOperationException("设备树已退出运行，请使用当前部件。");
        if (!_resourcesAvailable)
            throw new InvalidOperationException("硬件资源目录尚未准备好，部件初始化未开始。");
    }

    public T GetRequired<T>(string path) where T : class
    {
        // Keeps a missing path and a wrong type apart as two distinct errors, unlike Part<T>.
        var part = Find(path) ?? throw new InvalidOperationException($"设备树中不存在部件 {path}。");
        return part as T ?? throw new InvalidOperationException(
            $"部件 {path} 要求类型 {typeof(T).Name}，实际为 {part.GetType().Name}。");
    }

    /// <summary>
    /// 使本树永久退出运行。存在在途命令时抛出。
    /// </summary>
    internal void Retire()
    {
        lock (InitializationGate)
        {
            // The scan and the flag write share the gate that RunCommandAsync uses to claim its
            // busy flag, so no command can start in between.
            foreach (var part in All())
                if (part.HasActiveCommand)
                    throw new InvalidOperationException(
                        $"部件 {part.Path} 正在执行命令，不能重建设备树。");
            // Retirement is one-way; nothing resets _retired.
            Volatile.Write(ref _retired, 1);
        }
    }

    private int _retired;
    internal bool IsCurrent => Volatile.Read(ref _retired) == 0;

    private readonly Dictionary<string, PartBase> _partsByPath;

    public PartTree(IReadOnlyList<PartBase> roots)
    {
        // Copies the roots, so later changes to the caller's list do not affect the tree.
        Roots = Array.AsReadOnly(roots.ToArray());
        _partsByPath = new Dictionary<string, PartBase>(StringComparer.OrdinalIgnoreCase);
        foreach (var part in EnumerateDeep(Roots))
        {
            // A part with an empty path still appears in Roots and All, but it cannot be found and
            // is never attached, so its Parts property throws.
            if (string.IsNullOrEmpty(part.Path)) continue;
            if (!_partsByPath.TryAdd(part.Path, part))
                throw new InvalidOperationException($"部件路径重复：{part.Path}。");
            part.AttachTree(this);
        }
    }

    public IReadOnlyList<PartBase> Roots { get; }

    /// <summary>按路径命中节点，未命中返回 null。</summary>
    public PartBase? Find(string path)
    {
        // The input is trimmed before lookup, and a blank path returns null.
        if (string.IsNullOrWhiteSpace(path) ||
            !_partsByPath.TryGetValue(path.Trim(), out var part)) return null;
        return part;
    }

    /// <summary>按类型 + 路径查询强类型节点。命中但类型不符或未命中均返回 null。</summary>
    public T? Part<T>(string path) where T : class => Find(path) as T;

    /// <summary>按 DFS 顺序平铺遍历。</summary>
    public IEnumerable<PartBase> All() => EnumerateDeep(Roots);

    /// <summary>按类型筛选平铺节点。</summary>
    public IEnumerable<T> PartsOfType<T>() where T : class => All().OfType<T>();

    /// <summary>
    /// Pre-order walk: a part comes before its children. Roots A with children B and C, followed by
    /// D, give A, B, C, D.
    /// </summary>
    private static IEnumerable<PartBase> EnumerateDeep(IReadOnlyList<PartBase> parts)
    {
        foreach (var part in parts)
        {
            yield return part;
            foreach (var child in EnumerateDeep(part.Children))
                yield return child;
        }
    }
}
