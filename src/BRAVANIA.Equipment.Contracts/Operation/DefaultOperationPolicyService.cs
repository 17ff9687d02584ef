/*
 * Decides whether an operation command may run by reading the machine runtime state from the
 * platform blackboard and passing it through an ordered chain of checks. CanExecute takes a fresh
 * snapshot on each call and hands it to Evaluate, which returns the first deny it meets, or else
 * the verdict of the check for the current operation mode. EnsureCanExecute wraps CanExecute and
 * turns a deny into OperationPolicyDeniedException. The four static command sets are read-only
 * lookups shared by the mode checks and IsMachineAction. Because the checks stop at the first
 * failure, the order of the steps in Evaluate decides which reason code a caller sees when several
 * conditions fail at once.
 */
using BRAVANIA.Core.Blackboard;
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Equipment.Operation;

/// <summary>
/// 默认设备操作允许/拒绝策略服务：从平台黑板读取机台运行状态，按规则组装判定并返回枚举决策。
/// </summary>
public sealed class DefaultOperationPolicyService : IOperationPolicyService
{
    /// <summary>生产控制命令集合。</summary>
    private static readonly HashSet<OperationCommand> ProductionCommands = new()
    {
        OperationCommand.StartProduction,
        OperationCommand.PauseProduction,
        OperationCommand.ResumeProduction,
        OperationCommand.StopProduction,
        OperationCommand.ResetProduction,
    };

    /// <summary>恢复集合（生产控制权下仍允许执行）。</summary>
    private static readonly HashSet<OperationCommand> RecoveryCommands = new()
    {
        OperationCommand.RunAlarmHandling,
        OperationCommand.RunStationAction,
    };

    /// <summary>机台运动集合（维护/工程模式允许执行）。</summary>
    private static readonly HashSet<OperationCommand> MachineMotionCommands = new()
    {
        OperationCommand.JogAxis,
        OperationCommand.HomeAxis,
        OperationCommand.ToggleOutput,
    };

    /// <summary>工程集合（工程模式允许执行）。</summary>
    private static readonly HashSet<OperationCommand> EngineeringCommands = new()
    {
        OperationCommand.RunFlowDebug,
        OperationCommand.EditFlow,
        OperationCommand.EditRecipe,
        OperationCommand.ActivateRecipe,
        OperationCommand.EditEquipmentCfg,
        OperationCommand.ApplyFlowProject,
    };

    /// <summary>
    /// Only read in CanExecute; Evaluate works on the state passed in, so it can also be called
    /// with a state built by hand.
    /// </summary>
    private readonly IPlatformBlackboard _blackboard;

    /// <summary>
    /// 构造默认策略服务。
    /// </summary>
    /// <param name="blackboard">平台黑板，用于读取机台运行状态。</param>
    public DefaultOperationPolicyService(IPlatformBlackboard blackboard)
    {
        // Failing at construction means CanExecute never has to guard against a missing
        // blackboard.
        _blackboard = blackboard ?? throw new ArgumentNullException(nameof(blackboard));
    }

    /// <inheritdoc />
    public OperationDecision CanExecute(OperationCommand command, CommandSource source)
    {
        // The state is read again on every call and not cached, so a decision reflects the
        // blackboard at the moment of the call. An exception from this read is not caught here and
        // reaches the caller; OperationPolicyGate turns such an exception into a deny.
        var state = _blackboard.Snapshot.GetRequired<MachineRuntimeState>();
        return Evaluate(command, source, state);
    }

    /// <summary>
    /// 在指定运行状态下评估操作命令。
    /// </summary>
    /// <param name="command">操作命令。</param>
    /// <param name="source">命令来源。</param>
    /// <param name="state">机台运行状态。</param>
    /// <returns>操作决策。</returns>
    public OperationDecision Evaluate(OperationCommand command, CommandSource source, MachineRuntimeState state)
    {
        // 急停命令绕过所有规则：任何模式、控制权、报警或安全状态下都允许执行。
        if (command == OperationCommand.EmergencyStop)
        {
            // Returned before the source is looked at, so every CommandSource is accepted for
            // emergency stop.
            return OperationDecision.Allow(OperationDecisionReasonCode.EmergencyBypass, "急停在任何模式和控制权下允许执行。");
        }

        // “软件关闭流程”是由系统退出入口启动的编排命令：只允许系统来源，
        // 存在安全违规时不得绕过硬安全边界执行设备动作；控制权锁定、操作模式、
        // 设备状态、报警、就绪等常规动作限制不适用于该流程。
        if (command == OperationCommand.RunSoftwareShutdown)
        {
            // Source is checked before safety, so a non-system request is denied by control
            // authority even when a safety violation also exists.
            if (source != CommandSource.System)
            {
                return OperationDecision.Deny(OperationDecisionReasonCode.DeniedByControlAuthority, "软件关闭流程只允许由系统退出入口启动。");
            }

            if (state.HasSafetyViolation)
            {
                return OperationDecision.Deny(OperationDecisionReasonCode.DeniedBySafetyViolation, "存在安全违规，软件关闭流程不得绕过硬安全边界执行设备动作。");
            }

            return OperationDecision.Allow(OperationDecisionReasonCode.Allowed, "允许执行。");
        }

        // “软件启动流程”是由系统启动入口执行的编排命令：只允许系统来源，
        // 存在安全违规时拒绝，避免绕过硬安全边界驱动设备。
        if (command == OperationCommand.RunSoftwareStartup)
        {
            // Same two checks in the same order as the shutdown flow. Both flows return before the
            // lock check below, so a Locked control mode does not block them.
            if (source != CommandSource.System)
            {
                return OperationDecision.Deny(OperationDecisionReasonCode.DeniedByControlAuthority, "软件启动流程只允许由系统启动入口执行。");
            }

            if (state.HasSafetyViolation)
            {
                return OperationDecision.Deny(OperationDecisionReasonCode.DeniedBySafetyViolation, "存在安全违规，软件启动流程不得执行设备动作。");
            }

            return OperationDecision.Allow(OperationDecisionReasonCode.Allowed, "允许执行。");
        }

        // 锁定控制权优先于其余普通命令。
        if (state.ControlAuthority.Mode == ControlMode.Locked)
        {
            // From here on only ordinary commands remain. Locked denies all of them regardless of
            // source, mode or machine state, so none of the later checks run.
            return OperationDecision.Deny(OperationDecisionReasonCode.DeniedByLockedControl, "当前控制权已锁定，拒绝普通控制动作。");
        }

        // 安全违规时拒绝真机动作，复位生产除外。
        if (state.HasSafetyViolation && IsMachineAction(command) && command != OperationCommand.ResetProduction)
        {
            // ResetProduction is exempt so a reset can still be attempted after a safety
            // violation. It is still a machine action, so it has to pass the readiness and alarm
            // checks that follow. Commands that are not machine actions, such as EditRecipe, are
            // not stopped by a safety violation at all.
            return OperationDecision.Deny(OperationDecisionReasonCode.DeniedBySafetyViolation, "存在安全违规，拒绝真机动作。");
        }

        // 运动控制初始化未完成时拒绝真机动作。
        if (!state.MotionRuntimeReady && IsMachineAction(command))
        {
            // Applies to every machine action, including ResetProduction and RunAlarmHandling;
            // edit commands are not affected.
            return OperationDecision.Deny(OperationDecisionReasonCode.DeniedByInfrastructure, "运动控制未完成初始化，禁止生产动作。");
        }

        // 阻塞报警时禁止执行机台动作；报警处置命令除外。
        if (state.HasBlockingAlarm && IsMachineAction(command) && command != OperationCommand.RunAlarmHandling)
        {
            // RunAlarmHandling is exempt so alarms can be handled while they block. It is also in
            // RecoveryCommands, so it still needs Idle, Paused or Aborted from
            // ValidateEquipmentState.
            return OperationDecision.Deny(OperationDecisionReasonCode.DeniedByBlockingAlarm, "存在阻塞报警，拒绝真机动作。");
        }

        // 生产动作的设备状态限制。
        var stateDecision = ValidateEquipmentState(command, state.EquipmentState);
        // Only a deny stops here. The Allow from ValidateEquipmentState is discarded, so the mode
        // check below gives the final verdict. Example: PauseProduction while Idle is denied with
        // DeniedByEquipmentState before the mode is looked at.
        if (!stateDecision.Allowed)
        {
            return stateDecision;
        }

        // 按操作模式校验。
        return state.OperationMode switch
        {
            OperationMode.Production => ValidateProductionMode(command, source, state),
            OperationMode.Maintenance => ValidateMaintenanceMode(command, state),
            OperationMode.Engineering => ValidateEngineeringMode(command, state),
            _ => OperationDecision.Deny(OperationDecisionReasonCode.DeniedByOperationMode, "未知操作模式，拒绝执行。"),
        };
    }

    /// <inheritdoc />
    public void EnsureCanExecute(OperationCommand command, CommandSource source)
    {
        var decision = CanExecute(command, source);
        if (!decision.Allowed)
        {
            throw new OperationPolicyDeniedException(command, decision);
        }
    }

    /// <summary>
    /// 校验动作的设备状态限制。
    /// </summary>
    /// <param name="command">操作命令。</param>
    /// <param name="equipmentState">设备状态。</param>
    /// <returns>操作决策。</returns>
    private static OperationDecision ValidateEquipmentState(OperationCommand command, EquipmentState equipmentState)
    {
        // The arms are tried in order and the first match wins. ResetProduction has two arms so
        // that Running gets its own message; any other state outside Idle, Paused and Aborted
        // falls to the second arm. Commands with no arm, or whose state condition does not hold,
        // get Allowed, so this check never denies a command it does not name.
        return command switch
        {
            OperationCommand.StartProduction when equipmentState != EquipmentState.Idle
                => OperationDecision.Deny(OperationDecisionReasonCode.DeniedByEquipmentState, "启动生产仅允许在 Idle 状态执行。"),
            OperationCommand.PauseProduction when equipmentState != EquipmentState.Running
                => OperationDecision.Deny(OperationDecisionReasonCode.DeniedByEquipmentState, "暂停生产仅允许在 Running 状态执行。"),
            OperationCommand.ResumeProduction when equipmentState != EquipmentState.Paused
                => OperationDecision.Deny(OperationDecisionReasonCode.DeniedByEquipmentState, "恢复生产仅允许在 Paused 状态执行。"),
            OperationCommand.ResetProduction when equipmentState is EquipmentState.Running
                => OperationDecision.Deny(OperationDecisionReasonCode.DeniedByEquipmentState, "Running 状态禁止复位生产。"),
            OperationCommand.ResetProduction when equipmentState is not (EquipmentState.Idle or EquipmentState.Paused or EquipmentState.Aborted)
                => OperationDecision.Deny(OperationDecisionReasonCode.DeniedByEquipmentState, "复位生产仅允许在 Idle、Paused 或 Aborted 状态执行。"),
            OperationCommand.RunAlarmHandling when equipmentState is not (EquipmentState.Idle or EquipmentState.Paused or EquipmentState.Aborted)
                => OperationDecision.Deny(OperationDecisionReasonCode.DeniedByEquipmentState, "报警处置仅允许在 Idle、Paused 或 Aborted 状态执行。"),
            OperationCommand.JogAxis or OperationCommand.HomeAxis or OperationCommand.ToggleOutput when equipmentState == EquipmentState.Running
                => OperationDecision.Deny(OperationDecisionReasonCode.DeniedByEquipmentState, "Running 状态禁止点动、回零和 IO 输出动作。"),
            _ => OperationDecision.Allow(OperationDecisionReasonCode.Allowed, "允许执行。"),
        };
    }

    /// <summary>
    /// 校验生产模式下的操作命令。
    /// </summary>
    /// <param name="command">操作命令。</param>
    /// <param name="source">命令来源。</param>
    /// <param name="state">机台运行状态。</param>
    /// <returns>操作决策。</returns>
    private static OperationDecision ValidateProductionMode(OperationCommand command, CommandSource source, MachineRuntimeState state)
    {
        // Example: StartProduction from WebApi while the control mode is Local matches neither
        // branch below and is denied with DeniedByControlAuthority; the same request under Remote
        // is allowed. System is accepted under both modes.
        if (ProductionCommands.Contains(command) || RecoveryCommands.Contains(command))
        {
            // 本地控制权允许 HMI/系统/硬件输入来源；远程控制权允许 WebApi/GrpcApi/系统来源。
            if (state.ControlAuthority.Mode == ControlMode.Local
                && source is CommandSource.Hmi or CommandSource.System or CommandSource.HardwareInput)
            {
                return OperationDecision.Allow(OperationDecisionReasonCode.Allowed, "允许执行。");
            }

            if (state.ControlAuthority.Mode == ControlMode.Remote
                && source is CommandSource.WebApi or CommandSource.GrpcApi or CommandSource.System)
            {
                return OperationDecision.Allow(OperationDecisionReasonCode.Allowed, "允许执行。");
            }

            return OperationDecision.Deny(OperationDecisionReasonCode.DeniedByControlAuthority, "当前命令来源不拥有生产控制权。");
        }

        // These edit commands are allowed in production mode without any control-mode or source
        // check.
        if (command is OperationCommand.EditFlow or OperationCommand.EditRecipe or OperationCommand.ActivateRecipe)
        {
            // 生产模式下允许流程编辑、配方编辑与配方激活。
            return OperationDecision.Allow(OperationDecisionReasonCode.Allowed, "允许执行。");
        }

        // Everything else is denied in production mode, including JogAxis, HomeAxis, ToggleOutput,
        // RunFlowDebug, EditEquipmentCfg and ApplyFlowProject.
        return OperationDecision.Deny(OperationDecisionReasonCode.DeniedByOperationMode, "生产模式不允许该操作。 ");
    }

    /// <summary>
    /// 校验维护模式下的操作命令。
    /// </summary>
    /// <param name="command">操作命令。</param>
    /// <param name="state">机台运行状态。</param>
    /// <returns>操作决策。</returns>
    private static OperationDecision ValidateMaintenanceMode(OperationCommand command, MachineRuntimeState state)
    {
        // Maintenance accepts only Local control. Remote is denied here, and Locked never arrives
        // because Evaluate has already denied it.
        if (state.ControlAuthority.Mode != ControlMode.Local)
        {
            return OperationDecision.Deny(OperationDecisionReasonCode.DeniedByControlAuthority, "维护模式只允许本地控制权执行操作。");
        }

        // Differs from the engineering list: RunFlowAt is allowed here but not there, while
        // EditEquipmentCfg and ApplyFlowProject are denied here. StartProduction, PauseProduction,
        // ResumeProduction and StopProduction are denied in this mode.
        var allowed = command is OperationCommand.RunFlowDebug or OperationCommand.RunFlowAt
            || command == OperationCommand.ResetProduction
            || MachineMotionCommands.Contains(command)
            || RecoveryCommands.Contains(command)
            || command is OperationCommand.EditFlow or OperationCommand.EditRecipe or OperationCommand.ActivateRecipe;

        return allowed
            ? OperationDecision.Allow(OperationDecisionReasonCode.Allowed, "允许执行。")
            : OperationDecision.Deny(OperationDecisionReasonCode.DeniedByOperationMode, "维护模式不允许该操作。 ");
    }

    /// <summary>
    /// 校验工程模式下的操作命令。
    /// </summary>
    /// <param name="command">操作命令。</param>
    /// <param name="state">机台运行状态。</param>
    /// <returns>操作决策。</returns>
    private static OperationDecision ValidateEngineeringMode(OperationCommand command, MachineRuntimeState state)
    {
        if (state.ControlAuthority.Mode != ControlMode.Local)
        {
            return OperationDecision.Deny(OperationDecisionReasonCode.DeniedByControlAuthority, "工程模式只允许本地控制权执行操作。");
        }

        // Allows every EngineeringCommands member plus ResetProduction, motion and recovery
        // commands. StartProduction, PauseProduction, ResumeProduction, StopProduction and
        // RunFlowAt are denied in engineering mode.
        var allowed = EngineeringCommands.Contains(command)
            || command == OperationCommand.ResetProduction
            || MachineMotionCommands.Contains(command)
            || RecoveryCommands.Contains(command)
            || command is OperationCommand.EditFlow or OperationCommand.EditRecipe or OperationCommand.ActivateRecipe;

        return allowed
            ? OperationDecision.Allow(OperationDecisionReasonCode.Allowed, "允许执行。")
            : OperationDecision.Deny(OperationDecisionReasonCode.DeniedByOperationMode, "工程模式不允许该操作。 ");
    }

    /// <summary>
    /// 判断命令是否为真机动作（生产/恢复/机台运动/流程调试/软件启动）。
    /// </summary>
    /// <param name="command">操作命令。</param>
    /// <returns>是真机动作时返回 true。</returns>
    private static bool IsMachineAction(OperationCommand command)
    {
        // Used by the safety, readiness and alarm checks in Evaluate. Edit and configuration
        // commands are not machine actions, so those checks never deny them; RunFlowAt is not in
        // this list either.
        return ProductionCommands.Contains(command)
            || RecoveryCommands.Contains(command)
            || MachineMotionCommands.Contains(command)
            || command == OperationCommand.RunFlowDebug
            || command == OperationCommand.RunSoftwareStartup;
    }
}
