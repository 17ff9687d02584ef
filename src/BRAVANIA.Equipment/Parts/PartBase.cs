/*
 * Abstract node of the equipment tree that carries a part's identity, its port-to-resource map, an
 * initialization state machine and a guarded command runner. PartTypeCatalog fills the internal
 * setters and port configuration, and PartTree attaches each part through AttachTree.
 * EnsureInitialized then runs under the tree's shared lock. It moves the part to Initializing,
 * runs OnInitialize, recurses into children and referenced parts, and ends in Ready or Failed.
 * RunCommandAsync claims a per-part busy flag under the same lock, ensures initialization, runs
 * the work, counts successful uses and turns exceptions into EqpCommandResult values.
 */
using System.Collections.ObjectModel;
using BRAVANIA.Equipment.Actions;
using BRAVANIA.Equipment.Capabilities;
using BRAVANIA.Equipment.Cfg;
using BRAVANIA.Core.Models;

namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// 可参与生命周期编排的设备树节点；硬件能力按组合实现。
/// </summary>
public abstract class PartBase : IPart, IEquipmentActionHost
{
    /// <summary>
    /// Set once by AttachTree and null until then; Parts, IsCurrent, InitializationError and
    /// RunCommandAsync all read it.
    /// </summary>
    private PartTree? _partTree;
    /// <summary>
    /// Holds a PartInitializationState as an int so Volatile can read and write it. Only
    /// EnsureInitialized and SetConfigurationFailure change it.
    /// </summary>
    private int _initializationState;
    /// <summary>
    /// Failure kept from configuration or the last failed initialization. EnsureInitialized
    /// rethrows it, and InitializationError reports its message.
    /// </summary>
    private Exception? _initializationFailure;
    /// <summary>
    /// Busy flag: 1 while RunCommandAsync runs a command, otherwise 0. It is claimed by
    /// compare-exchange so a part runs one command at a time, and PartTree.Retire reads it through
    /// HasActiveCommand.
    /// </summary>
    private int _commandActive;

    /// <summary>
    /// 声明型端口角色到目录资源的映射。
    /// </summary>
    private IReadOnlyDictionary<string, HardwareResourceRef> _portResources =
        new ReadOnlyDictionary<string, HardwareResourceRef>(
            new Dictionary<string, HardwareResourceRef>());

    /// <summary>
    /// 本部件声明的引用部件；初始化时一并确保其已初始化，且必须属于同一设备树。
    /// </summary>
    protected IReadOnlyList<IPart> ReferencedParts { get; set; } = [];

    /// <summary>
    /// 初始化本部件自身资源。基类随后初始化子部件与引用部件。
    /// </summary>
    protected abstract void OnInitialize();

    public string Key { get; internal set; } = string.Empty;
    public string Path { get; internal set; } = string.Empty;
    public string DisplayName { get; internal set; } = string.Empty;
    public IReadOnlyList<PartBase> Children { get; internal set; } = [];
    public IReadOnlyDictionary<string, string> Params { get; internal set; } =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public PartInitializationState InitializationState =>
        (PartInitializationState)Volatile.Read(ref _initializationState);
    public bool IsCurrent => _partTree?.IsCurrent == true;
    public bool IsInitialized => IsCurrent && InitializationState == PartInitializationState.Ready;
    /// <summary>
    /// Checks run in order: a retired tree wins, then a Ready part reports no error, otherwise the
    /// stored failure message or a generic not-ready text. A part never attached has no tree and
    /// falls to the last two branches.
    /// </summary>
    public string? InitializationError => _partTree is { IsCurrent: false }
        ? "设备树已退出运行，请使用当前部件。"
        : IsInitialized ? null
        : _initializationFailure?.Message ?? "部件尚未完成资源初始化。";

    /// <summary>
    /// 本部件端口到 equipment 级硬件目录资源的当前绑定。
    /// </summary>
    public IReadOnlyDictionary<string, HardwareResourceRef> PortResources => _portResources;

    /// <summary>
    /// 所属设备树提供的硬件资源表。
    /// </summary>
    protected BRAVANIA.Motion.Abstractions.IHardwareHandleTable Hardware =>
        Parts.Hardware ?? throw new InvalidOperationException($"部件 {Path} 所需的硬件资源表未提供。");

    /// <summary>
    /// Like Hardware, this resolves through Parts. Before the part joins a tree it therefore throws
    /// the not-joined error, not the missing-service error.
    /// </summary>
    protected BRAVANIA.Core.Abstractions.ICommService Communication =>
        Parts.Communication ?? throw new InvalidOperationException(
            $"部件 {Path} 所需的通信服务未提供。");

    /// <summary>
    /// 本部件实际加入的设备树。
    /// </summary>
    protected PartTree Parts => _partTree ?? throw new InvalidOperationException(
        $"部件 {Path} 尚未加入运行设备树。");

    /// <summary>本部件是否有命令正在执行。</summary>
    internal bool HasActiveCommand => Volatile.Read(ref _commandActive) != 0;

    /// <summary>将部件标记为配置失败。</summary>
    internal void SetConfigurationFailure(string message)
    {
        // The failure is stored before Failed is published, so a reader that sees Failed finds a
        // message. EnsureInitialized then refuses to run OnInitialize for this part.
        _initializationFailure = new InvalidOperationException(message);
        Volatile.Write(ref _initializationState, (int)PartInitializationState.Failed);
    }

    /// <summary>将部件加入设备树；每个部件只能加入一次。</summary>
    internal void AttachTree(PartTree tree)
    {
        // PartTree's constructor calls this for each part it registers, so a part instance cannot
        // belong to two trees.
        if (_partTree is not null)
            throw new InvalidOperationException($"部件 {Path} 已属于设备树，不能重复加入。");
        _partTree = tree;
    }

    /// <summary>
    /// 设置端口到硬件目录资源的映射（端口名忽略大小写），端口重复时抛出。
    /// 只保存资源引用，不解析或缓存运动句柄。
    /// </summary>
    internal void SetPortConfiguration(IReadOnlyList<PartPortConfiguration> ports)
    {
        // Ports named "Valve" and "VALVE" collide under OrdinalIgnoreCase, so the second TryAdd
        // fails and the method throws. The previous mapping stays untouched in that case.
        var resources = new Dictionary<string, HardwareResourceRef>(
            StringComparer.OrdinalIgnoreCase);
        foreach (var port in ports)
        {
            if (!resources.TryAdd(port.Key, port.Resource))
                throw new InvalidOperationException($"部件 {Path} 的端口 {port.Key} 重复配置。");
        }
        // The whole map is swapped in one assignment, so readers see the old mapping or the new
        // one, never a half-filled one.
        _portResources = new ReadOnlyDictionary<string, HardwareResourceRef>(resources);
    }

    /// <summary>
    /// Required-port form: a missing port, or one with a null resource, becomes an exception naming
    /// the port.
    /// </summary>
    protected string GetPortKey(string portName)
    {
        var key = GetOptionalPortKey(portName);
        if (key is null)
            throw new InvalidOperationException($"部件 {Path} 的必需端口 {portName} 未配置资源。");
        return key;
    }

    protected string? GetOptionalPortKey(string portName)
    {
        // The map ignores case, so "valve" finds a port configured as "Valve". A configured port
        // whose Resource is null counts as not configured.
        if (!_portResources.TryGetValue(portName, out var resource) || resource is null)
            return null;
        // A blank resource key throws even through this optional lookup; only an absent port
        // yields null.
        if (string.IsNullOrWhiteSpace(resource.Key))
            throw new InvalidOperationException($"部件 {Path} 的端口 {portName} 配置了空资源 Key。");
        return resource.Key;
    }

    public void EnsureInitialized()
    {
        // Reading Parts first makes an unattached part throw before any lock is taken.
        var tree = Parts;
        // One lock per tree serializes initialization of all its parts, and it also guards
        // PrepareResources, Retire and the busy-flag claim. The recursive calls below re-enter it
        // on the same thread, which Monitor allows.
        lock (tree.InitializationGate)
        {
            tree.EnsureResourcesAvailable();
            // A Ready part returns at once, so a part reached as both child and reference is
            // initialized only once.
            if (InitializationState == PartInitializationState.Ready) return;
            // Meeting Initializing again means the recursion looped back, for example A references
            // B and B references A.
            if (InitializationState == PartInitializationState.Initializing)
                throw new InvalidOperationException($"初始化依赖形成循环，再次到达部件 {Path}。");
            // A Failed part is not retried; its stored failure is rethrown.
            if (InitializationState == PartInitializationState.Failed)
                throw new InvalidOperationException(
                    InitializationError, _initializationFailure);

            // Set before recursing so a dependency cycle is caught by the check above instead of
            // recursing forever.
            Volatile.Write(ref _initializationState, (int)PartInitializationState.Initializing);
            try
            {
                // Order is own resources first, then children, then referenced parts.
                OnInitialize();
                foreach (var child in Children)
                    child.EnsureInitialized();
                foreach (var reference in ReferencedParts)
                {
                    // A reference must be a PartBase attached to this very tree object. A part
                    // from another or a retired tree is refused.
                    if (reference is not PartBase partReference ||
                        !ReferenceEquals(partReference._partTree, tree))
                        throw new InvalidOperationException(
                            $"部件 {Path} 引用了其他运行实例的部件。");
                    reference.EnsureInitialized();
                }
                // Ready is set only after every child and reference has succeeded.
                Volatile.Write(ref _initializationState, (int)PartInitializationState.Ready);
            }
            catch (Exception ex)
            {
                // Any exception, including one from a child or reference, also marks this part
                // Failed. Messages nest, so a parent's message wraps its child's failure text.
                _initializationFailure = new InvalidOperationException(
                    $"部件 {Path} 初始化失败：{ex.Message}", ex);
                Volatile.Write(ref _initializationState, (int)PartInitializationState.Failed);
                throw _initializationFailure;
            }
        }
    }

    public PartBase? Parent { get; internal set; }
    internal Maintenance.IHardwareUsageRecorder? UsageRecorder { get; set; }
    /// <summary>
    /// Declared volatile so an action set swapped by ReplaceActions is seen by other threads
    /// without a lock.
    /// </summary>
    private volatile EquipmentActionSet _actions = EquipmentActionSet.Empty;
    /// <summary>
    /// Shared by every part that does not override UsageCounters: a single counter on the default
    /// operation key.
    /// </summary>
    private static readonly IReadOnlyList<Maintenance.PartUsageCounterProfile> DefaultUsageCounters =
        [new Maintenance.PartUsageCounterProfile(
            Maintenance.PartUsageCounterProfile.DefaultOperationKey, "动作次数", 1_000_000, "maintenanceDueCount", 0.8)];
    public virtual IReadOnlyList<Maintenance.PartUsageCounterProfile> UsageCounters =>
        DefaultUsageCounters;
    public string Reference => Path;
    public string ActionOwner => Path;
    public EquipmentActionSet Actions => _actions;

    /// <summary>
    /// The whole set is replaced at once, and null is rejected.
    /// </summary>
    public void ReplaceActions(EquipmentActionSet actions)
    {
        ArgumentNullException.ThrowIfNull(actions);
        _actions = actions;
    }
    public string? OwningStationKey { get; internal set; }

    /// <summary>
    /// A blank key or a missing recorder means nothing is counted.
    /// </summary>
    protected void RecordUsage(string operationKey = Maintenance.PartUsageCounterProfile.DefaultOperationKey)
    {
        if (!string.IsNullOrWhiteSpace(operationKey))
            UsageRecorder?.TryIncrement(Path, operationKey, 1);
    }

    /// <summary>
    /// 统一部件命令生命周期：忙碌拒绝→初始化→执行命令→成功后记录次数→异常分类。
    /// SafetyViolationException 记为 Rejected，
    /// OperationCanceledException 记为 Cancelled，
    /// 其余异常记为 Faulted。
    /// </summary>
    protected async ValueTask<EqpCommandResult> RunCommandAsync(
        string faultCode,
        CancellationToken cancellationToken,
        Func<CancellationToken, ValueTask<EqpCommandResult>> work,
        string operationKey = Maintenance.PartUsageCounterProfile.DefaultOperationKey)
    {
        ArgumentNullException.ThrowIfNull(work);
        // Checked before the busy flag is claimed, so a cancelled call neither blocks other
        // commands nor counts a use.
        if (cancellationToken.IsCancellationRequested)
            return EqpCommandResult.Cancelled(Path, "操作已取消");

        // A local copy keeps the null check and the lock on the same tree.
        var partTree = _partTree;
        if (partTree is null)
            return EqpCommandResult.Faulted(Path, "PartNotReady", "部件尚未加入运行设备树。", null);
        // Claiming the flag under the gate makes it atomic with Retire's scan: either Retire sees
        // the flag, or the claim comes after retirement and EnsureInitialized then fails as
        // PartNotReady.
        lock (partTree.InitializationGate)
        {
            // A second caller while a command runs gets Rejected with EquipmentBusy, and its work
            // is never started.
            if (Interlocked.CompareExchange(ref _commandActive, 1, 0) != 0)
                return EqpCommandResult.Rejected(
                    Path, EquipmentActionCodes.EquipmentBusy,
                    $"部件 {Path} 已有命令在执行，本次命令未下发。");
        }
        // From here on, the finally block clears the busy flag on every exit, including the early
        // return below.
        try
        {
            // EnsureInitialized reports failures as InvalidOperationException. They become Faulted
            // with code PartNotReady rather than the caller's faultCode.
            try { EnsureInitialized(); }
            catch (InvalidOperationException ex)
            {
                return EqpCommandResult.Faulted(Path, "PartNotReady", ex.Message, ex);
            }
            var result = await work(cancellationToken).ConfigureAwait(false);
            // A use is counted only when the work returned success and the key is not blank.
            if (result.IsSuccess && !string.IsNullOrWhiteSpace(operationKey))
                UsageRecorder?.TryIncrement(Path, operationKey, 1);
            return result;
        }
        catch (Exception ex) { return HandleException(ex, faultCode); }
        finally { Volatile.Write(ref _commandActive, 0); }
    }

    /// <summary>
    /// Arms are tried top to bottom and the first matching type decides the result. The last two
    /// arms both give Faulted with the caller's faultCode and the exception's own message.
    /// </summary>
    protected EqpCommandResult HandleException(Exception ex, string faultCode) => ex switch
    {
        SafetyViolationException violation => EqpCommandResult.Rejected(Path, EquipmentActionCodes.DeniedBySafetyViolation, violation.Message),
        OperationCanceledException => EqpCommandResult.Cancelled(Path, "操作已取消"),
        InvalidOperationException fault => EqpCommandResult.Faulted(Path, faultCode, fault.Message, fault),
        _ => EqpCommandResult.Faulted(Path, faultCode, ex.Message, ex),
    };
}
