namespace BRAVANIA.Equipment.Actions;

/// <summary>
/// 设备动作执行上下文。
/// </summary>
/// <param name="Owner">发起动作的来源标识。</param>
public sealed record ActionCtx(string Owner)
{
    /// <summary>
    /// 动作参数。
    /// </summary>
    public object? Arguments { get; init; }

    /// <summary>
    /// 按点位标识查询点位修订标识的委托；未知点位返回 <see cref="Guid.Empty"/>。
    /// </summary>
    public Func<Guid, Guid>? PointRevision { get; init; }

    /// <summary>
    /// 尝试取得指定点位的修订标识。
    /// </summary>
    /// <param name="pointId">点位标识。</param>
    /// <param name="revisionId">输出修订标识；未找到时为 <see cref="Guid.Empty"/>。</param>
    /// <returns>找到非空修订标识时返回 true。</returns>
    public bool TryGetPointRevision(Guid pointId, out Guid revisionId)
    {
        // A missing delegate and an unknown point both give Guid.Empty, so the two cases look the
        // same to callers and both return false.
        revisionId = PointRevision?.Invoke(pointId) ?? Guid.Empty;
        return revisionId != Guid.Empty;
    }
}
