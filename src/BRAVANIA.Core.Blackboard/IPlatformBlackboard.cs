namespace BRAVANIA.Core.Blackboard;

/// <summary>
/// 平台黑板：由调用方提供，发布平台运行状态的当前快照。
/// </summary>
public interface IPlatformBlackboard
{
    /// <summary>获取当前快照。</summary>
    PlatformBlackboardSnapshot Snapshot { get; }
}

/// <summary>
/// 平台黑板的一次快照：按类型保存发布的状态对象。
/// </summary>
/// <param name="values">快照中的状态对象。</param>
public sealed class PlatformBlackboardSnapshot(IEnumerable<object> values)
{
    private readonly object[] _values = [.. values];

    /// <summary>取得快照中的 <typeparamref name="T"/> 状态；快照中没有时抛出。</summary>
    public T GetRequired<T>() =>
        _values.OfType<T>().FirstOrDefault()
        ?? throw new InvalidOperationException($"平台黑板快照中没有 {typeof(T).Name}。");
}
