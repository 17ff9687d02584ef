/*
 * Defines the operation sources and the adjudicator contract. EquipmentOperation calls Adjudicate
 * with the owner when a scope begins, passing the possibly null scope, and again with the part
 * path before each command. An exception from it aborts that Begin or Check.
 */
namespace BRAVANIA.Equipment.Operation;

/// <summary>设备操作的发起方——也是设备操作边界判定的凭证（operation.md §4.1）。
/// 编码侧是否允许某方发起操作，由设备经营选项与执行选项决定，运行期经营状态影响派发与最终执行。</summary>
public enum EquipmentOperationSource
{
    Manual,
    Flow,
    Process,
    AlarmHandling,
    SoftwareShutdown,
    SoftwareStartup
}

/// <summary>设备确认的开口边界裁决器（dev-doc/equipmentoperation.md §3、§4.1、§6）。
/// 设备决定自身在何情形下允许自动、半自动、单动、程序控制或流程控制等操作开始。开口许可只开操作段，
/// 段内具体动作的正常执行速度与能否实际执行由执行条件决定，操作段不跳过设备状态、联锁、硬门、14-Point 与动作条件（operation.md §7.2）；
/// 护栏已迁回设备核心（AutoChamberCore）——本契约只保留与 BRAVANIA 运行链的汇合点：安全世界观（急停旁路）与编译物。</summary>
public interface IEquipmentOperationAdjudicator
{
    /// <summary>判定：设备是否确认允许该发起方进行操作（允许则返回；不允许抛出 <see cref="EquipmentOperationDeniedException"/>）；
    /// resource 为命令涉及的资源路径（仅用于拒绝原因记录）。
    /// 未安装裁决器时设备操作边界必须不可通过（operation.md §4.1）。
    /// 操作开始时与操作内每条部件命令下发前均经由本判定。</summary>
    void Adjudicate(EquipmentOperationSource owner, string? resource);
}
