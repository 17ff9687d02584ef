/*
 * Wraps a part command so that it runs only inside an equipment operation, and maps each outcome
 * to an EqpCommandResult. The shorter overload forwards the default usage key. Run first calls
 * EquipmentOperation.Check with the part path, then honours cancellation, awaits the work and
 * counts usage on success. Denials, safety violations, cancellations and other
 * InvalidOperationExceptions become Rejected, Cancelled or Faulted results, and any other
 * exception propagates.
 */
using System.Text.Json;
using BRAVANIA.Equipment.Capabilities;
using BRAVANIA.Core.Models;
using BRAVANIA.Equipment.Operation;

namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// 设备经营期的部件动作执行器。统一提供设置 / 急停短路 / 取消 / 错误 / 使用次数等
/// 横切支撑，各部件只负责派发动作并回报操作结果（operationability.md §8.3）。
///
/// 跟随运行链有两级开口，封闭性同步维护（运行链 §5.2 / 操作链 §5.2）：
/// 1. 本文件 Run 重载守门——直抵的部件业务入口；
/// 2. MotionPart 的 MoveAbsolute / Home / ClearAlarm 经运行链的公共出口。
/// </summary>
public static class PartOperations
{
    /// <summary>如实执行动作并在成功时记录使用次数。均存在——业务操控的强制门；异常折叠为 Faulted 而非向上抛出。</summary>
    public static ValueTask<EqpCommandResult> Run(
        this PartBase part, string faultCode, CancellationToken cancellationToken,
        Func<CancellationToken, ValueTask<EqpCommandResult>> work)
        => part.Run(Maintenance.PartUsageCounterProfile.DefaultOperationKey, faultCode, cancellationToken, work);

    /// <summary>如实执行动作并在成功时按 operationKey 记录使用次数（无 UsageRecorder 则跳过）。均存在——业务操控的强制门。</summary>
    public static async ValueTask<EqpCommandResult> Run(
        this PartBase part, string operationKey, string faultCode, CancellationToken cancellationToken,
        Func<CancellationToken, ValueTask<EqpCommandResult>> work)
    {
        // The part path is the Busy key, so parts whose paths differ only in case share one claim.
        var resource = part.Path;
        // The denial catch must stay ahead of the InvalidOperationException catch because the
        // denial type derives from it; otherwise a denial would become Faulted with faultCode.
        try
        {
            // 跟随运行链的守门。设备操作边界之外的命令被拒且不执行（operation.md §4.2）。
            EquipmentOperation.Check(resource);
            // This check follows the gate, so a call cancelled beforehand may still claim the
            // resource, but it returns Cancelled without running the work.
            if (cancellationToken.IsCancellationRequested)
                return EqpCommandResult.Cancelled(resource, "操作已取消");
            var result = await work(cancellationToken).ConfigureAwait(false);
            // Usage is counted only for a successful result with a non-blank key; a null
            // UsageRecorder skips counting.
            if (result.IsSuccess && !string.IsNullOrWhiteSpace(operationKey))
                part.UsageRecorder?.TryIncrement(part.Path, operationKey, 1);
            return result;
        }
        catch (EquipmentOperationDeniedException denied)
        {
            // 经营契约拒绝：Rejected，原因码保留（控制锁等枚举不同于设备故障，禁止折叠为 Faulted）。
            return denied.ToRejected();
        }
        catch (SafetyViolationException violation)
        {
            // 急停/盲区/隔离等硬阻止：拒绝且不执行，不性格化为设备故障（safety.md §八.2）。
            return EqpCommandResult.Rejected(resource, EquipmentOperationDeniedCodes.DeniedBySafetyViolation, violation.Message);
        }
        catch (OperationCanceledException)
        {
            // 用户取消等外部取消：Cancelled，不持久化设备故障状态。
            return EqpCommandResult.Cancelled(resource, "操作已取消");
        }
        catch (InvalidOperationException ex)
        {
            // 业务编码内"规则不满足"的检查式断言；非经营门槛的兜底（如缺定位/缺隔离回滚失败）。
            return EqpCommandResult.Faulted(resource, faultCode, ex.Message);
        }
    }
}
