/*
 * Defines how stations expose actions. A host has an owner name and an action set that can be
 * replaced, and each action runs through a handler delegate that takes untyped arguments and a
 * cancellation token. Two interfaces list the transfer-station and vacuum-chamber operations, and
 * each method carries an [Action] label.
 */
using BRAVANIA.Equipment.Capabilities;

namespace BRAVANIA.Equipment.Actions;

public enum EquipmentActionState
{
    Unconfigured,
    Configured
}

/// <summary>
/// Arguments arrive as object?, so a handler must check or cast them itself. The ValueTask result
/// lets a handler complete synchronously without allocating a Task.
/// </summary>
public delegate ValueTask<EqpCommandResult> EquipmentActionHandler(object? arguments, CancellationToken cancellationToken);

public interface IEquipmentActionHost
{
    string ActionOwner { get; }
    EquipmentActionSet Actions { get; }
    void ReplaceActions(EquipmentActionSet actions);
}

public interface ITransferStationActions
{
    [Action("准备出站")]
    Task<EqpCommandResult> PrepareExitAsync(CancellationToken ct);
    [Action("出站")]
    Task<EqpCommandResult> ExitAsync(CancellationToken ct);
    [Action("出站完成")]
    Task<EqpCommandResult> ExitCompletedAsync(CancellationToken ct);
    [Action("准备进站")]
    Task<EqpCommandResult> PrepareEnterAsync(CancellationToken ct);
    [Action("进站")]
    Task<EqpCommandResult> EnterAsync(CancellationToken ct);
    [Action("进站完成")]
    Task<EqpCommandResult> EnterCompletedAsync(CancellationToken ct);
    [Action("复位")]
    Task<EqpCommandResult> ResetAsync(CancellationToken ct);
}

public interface IVacChamberActions
{
    [Action("开腔")]
    Task<EqpCommandResult> OpenChamber(CancellationToken ct);
    [Action("闭腔")]
    Task<EqpCommandResult> CloseChamber(CancellationToken ct);
    [Action("抽真空")]
    Task<EqpCommandResult> EvacuateChamber(EvacuateArgs args, CancellationToken ct);
    [Action("破空")]
    Task<EqpCommandResult> VentChamber(VentArgs args, CancellationToken ct);
    [Action("吹扫")]
    Task<EqpCommandResult> PurgeChamber(PurgeArgs args, CancellationToken ct);
    [Action("安全关断")]
    Task<EqpCommandResult> SafeShutdown(CancellationToken ct);
    [Action("检漏")]
    Task<EqpCommandResult> LeakCheckChamber(LeakCheckArgs args, CancellationToken ct);
    /// <summary>
    /// The two cooling actions are synchronous and take no cancellation token, unlike the other
    /// chamber actions. They return the result directly.
    /// </summary>
    [Action("开启冷却")]
    EqpCommandResult EnableCooling();
    [Action("关闭冷却")]
    EqpCommandResult DisableCooling();
}
