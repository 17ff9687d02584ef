/*
 * Tracks in-progress equipment operations in process-wide static state behind one lock, and gates
 * part commands on them. Begin asks the installed adjudicator, rejects a scope that overlaps any
 * active operation, registers the new operation and makes it the AsyncLocal ambient operation.
 * Check runs before each part command: it requires an ambient operation, adjudicates again and
 * claims the resource in Busy for that operation. Disposing the scope removes it from Active,
 * frees the resources it still holds and restores the previous ambient operation. Install must run
 * first, because until then both Begin and Check throw a denial.
 */
using BRAVANIA.Equipment.Capabilities;

namespace BRAVANIA.Equipment.Operation;

/// <summary>
/// 设备操作边界（dev-doc/equipmentoperation.md）。
/// 设备无论配置成全自动、半自动、单动、画面控制还是程序控制，任何经营/控制意义上的
/// 操作都必须位于一段进行中的设备操作之内；该段取得通过设备确认的开口许可之前，
/// 有关命令不得入槽、不得下发、不得创建仪器侧任务。
/// 判定语义（操作范围互斥）与运行链 CommandSequencer.Conflicts 同型；运行链隔离回滚
/// 经本门禁的例外在 sequence.md §3.2.5 写明。
/// </summary>
public static class EquipmentOperation
{
    /// <summary>声明一段设备操作。释放时关闭边界，清理资源归属与调用上下文。</summary>
    public sealed class OperationScope : IDisposable
    {
        /// <summary>
        /// previous is whatever was ambient when Begin ran; Release puts it back only if this
        /// operation is still the ambient one.
        /// </summary>
        internal OperationScope(EquipmentOperationSource owner, string? scope, OperationScope? previous)
        {
            Owner = owner;
            Scope = scope;
            Previous = previous;
        }

        public EquipmentOperationSource Owner { get; }

        /// <summary>操作涉及的资源范围；null 表示整机级操作，与任一命令互斥。</summary>
        public string? Scope { get; }

        internal OperationScope? Previous { get; }
        /// <summary>
        /// Resources this operation actually added to Busy, appended under Sync in Check; Release
        /// walks this list to free them.
        /// </summary>
        internal List<string> Claims { get; } = new();
        /// <summary>
        /// Set once by Dispose. Check reads it under the lock to turn away continuations that
        /// arrive after the operation ended.
        /// </summary>
        internal bool Disposed;

        public void Dispose()
        {
            // A second Dispose returns here, so Release and its end-of-operation log run at most
            // once.
            if (Disposed) return;
            Disposed = true;
            Release(this);
        }

        /// <summary>将本操作提升为当前调用链的环境操作（AsyncLocal），本条命令的命令任务随之继承其待消费拥有者。
        /// 设备工作（设备操作边界）则跨越异步延续与线程切换延续（operation.md §5.3）。</summary>
        public AmbientEnter Enter() => new(this);

        /// <summary>
        /// For example, owner Manual with scope "A/B" gives "Manual(A/B)", and a null scope gives
        /// just "Manual". The same text appears in logs, denial messages and OwnerOf.
        /// </summary>
        public override string ToString() => Scope is null ? $"{Owner}" : $"{Owner}({Scope})";

        public readonly struct AmbientEnter : IDisposable
        {
            private readonly OperationScope _scope;
            private readonly OperationScope? _previous;

            internal AmbientEnter(OperationScope scope)
            {
                _scope = scope;
                _previous = Ambient.Value;
                Ambient.Value = scope;
            }

            public void Dispose()
            {
                // It restores the earlier ambient value only while this scope is still ambient and
                // not disposed, so a newer operation is never overwritten. The null test covers a
                // default-constructed struct.
                if (_scope is not null && ReferenceEquals(Ambient.Value, _scope) && !_scope.Disposed) Ambient.Value = _previous;
            }
        }
    }

    private static readonly object Sync = new();
    /// <summary>
    /// Maps each resource path to the operation holding it; case-insensitive keys make "Axis1" and
    /// "axis1" one resource.
    /// </summary>
    private static readonly Dictionary<string, OperationScope> Busy = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Holds every begun, not yet disposed operation; Begin compares a new scope against each of
    /// them.
    /// </summary>
    private static readonly List<OperationScope> Active = new();
    /// <summary>
    /// Flows into async continuations and threads started from the setting context; values set
    /// inside a child flow do not flow back to the caller.
    /// </summary>
    private static readonly AsyncLocal<OperationScope?> Ambient = new();

    /// <summary>
    /// Null until Install; while null, Adjudicate denies every Begin and Check.
    /// </summary>
    private static IEquipmentOperationAdjudicator? _adjudicator;
    private static Action<string>? _log;

    /// <summary>装入开口裁决器（启动期一次）。未装入前任何操作边界均拒绝——故障闭合。</summary>
    public static void Install(IEquipmentOperationAdjudicator adjudicator, Action<string>? log = null)
    {
        ArgumentNullException.ThrowIfNull(adjudicator);
        lock (Sync)
        {
            _adjudicator = adjudicator;
            _log = log;
        }
    }

    /// <summary>重置边界跟踪（测试隔离用）。清空进行中的操作、占用与调用上下文。</summary>
    public static void Reset()
    {
        lock (Sync)
        {
            _adjudicator = null;
            _log = null;
            Busy.Clear();
            Active.Clear();
        }
        // This is outside the lock because the value belongs to the calling async flow, and only
        // that flow's ambient operation is cleared.
        Ambient.Value = null;
    }

    /// <summary>以软件拥有者声明一段设备操作：在设备确认的开口许可之内占用 scope（null = 整机级）。
    /// 当前条件不允许、所属设备未确认、或操作范围与现有操作冲突时抛出设备操作门禁拒绝异常，
    /// 声明不执行（operation.md §4.1--§4.3）。</summary>
    public static OperationScope Begin(EquipmentOperationSource owner, string? scope = null)
    {
        // Blank or whitespace scopes become null, meaning whole-machine; "  A " becomes "A".
        scope = string.IsNullOrWhiteSpace(scope) ? null : scope.Trim();
        // Adjudication runs before anything is registered, so a denial leaves no trace in Active
        // or Ambient.
        Adjudicate(owner, scope);
        var operation = new OperationScope(owner, scope, Ambient.Value);
        lock (Sync)
        {
            foreach (var active in Active)
            {
                // A null scope on either side conflicts with everything. With "A" active, a new
                // null, "A" or "a" is busy, while "B" is not; only Active scopes are compared, not
                // Busy claims.
                if (Conflicts(scope, active.Scope))
                    throw new EquipmentOperationDeniedException(
                        EquipmentOperationDeniedCodes.EquipmentBusy,
                        $"操作范围已被 {active}（{active.Owner}）占用，命令未下发。",
                        scope ?? string.Empty);
            }
            Active.Add(operation);
        }
        Ambient.Value = operation;
        _log?.Invoke($"设备操作开始 {operation}");
        return operation;
    }

    /// <summary>设备命令跟随的运行链必经检查：调用链上必须有拥有者（肯定语义：当前正在操作），
    /// 该拥有者须获得开口许可（经由 Adjudicate，operation.md §8.1），随后占用资源范围。
    /// 跨越异步延续与线程切换延续以 AsyncLocal 继承设备操作边界（operation.md §5.3）。</summary>
    public static void Check(string resource)
    {
        // Without an ambient operation the command is denied with DeniedByControlAuthority before
        // the adjudicator is asked.
        var operation = Ambient.Value
            ?? throw new EquipmentOperationDeniedException(
                EquipmentOperationDeniedCodes.DeniedByControlAuthority,
                $"当前没有进行中的设备操作，命令未下发。",
                resource);
        // Every command is adjudicated again for the operation's owner, now with the concrete
        // resource path.
        Adjudicate(operation.Owner, resource);
        lock (Sync)
        {
            // 继承了环境操作的延续在该操作释放后到达：拒绝且不占用，否则资源将记在已结束的操作名下永不释放。
            if (operation.Disposed)
                throw new EquipmentOperationDeniedException(
                    EquipmentOperationDeniedCodes.DeniedByControlAuthority,
                    $"设备操作 {operation} 已结束，命令未下发。",
                    resource);
            // A resource held by another operation is busy; one already held by this operation
            // falls through and is allowed again.
            if (Busy.TryGetValue(resource, out var holder) && !ReferenceEquals(holder, operation))
                throw new EquipmentOperationDeniedException(
                    EquipmentOperationDeniedCodes.EquipmentBusy,
                    $"资源已被 {holder}（{holder.Owner}）占用，命令未下发。",
                    resource);
            // TryAdd fails when this operation already holds the resource, so Claims gets no
            // duplicates.
            if (Busy.TryAdd(resource, operation))
                operation.Claims.Add(resource);
        }
    }

    public static string? OwnerOf(string resource)
    {
        lock (Sync) return Busy.TryGetValue(resource, out var operation) ? operation.ToString() : null;
    }

    private static void Adjudicate(EquipmentOperationSource owner, string? resource)
    {
        // The field is read once, so the null check and the call use the same adjudicator.
        var adjudicator = _adjudicator;
        if (adjudicator is null)
            throw new EquipmentOperationDeniedException(
                EquipmentOperationDeniedCodes.DeniedByControlAuthority,
                "设备操作门禁未就绪（裁决器未装入），命令未下发。",
                resource ?? string.Empty);
        adjudicator.Adjudicate(owner, resource);
    }

    private static bool Conflicts(string? left, string? right) => left is null || right is null || string.Equals(left, right, StringComparison.OrdinalIgnoreCase);

    private static void Release(OperationScope operation)
    {
        lock (Sync)
        {
            // Only entries still mapped to this operation are removed, so a resource held by
            // another operation stays claimed.
            Active.Remove(operation);
            foreach (var resource in operation.Claims)
                if (Busy.TryGetValue(resource, out var holder) && ReferenceEquals(holder, operation))
                    Busy.Remove(resource);
        }
        // The previous ambient operation is restored only in a flow where this operation is still
        // current.
        if (ReferenceEquals(Ambient.Value, operation)) Ambient.Value = operation.Previous;
        _log?.Invoke($"设备操作结束 {operation}");
    }
}
