using BRAVANIA.Core.Events;
using BRAVANIA.Equipment.States;

namespace BRAVANIA.Equipment.Events;

/// <summary>
/// 设备状态变化后发出的领域事件。
/// </summary>
public sealed class EqpStateChangedEvent : BRAVANIAEventBase
{
    /// <summary>
    /// 构造事件。
    /// </summary>
    /// <param name="abortReason">
    /// 仅当 <see cref="EquipmentState.Aborted"/> 时有意义；其余状态下保持
    /// <see cref="AbortReason.None"/>。默认值允许常规状态变化路径无需关心此参数。
    /// </param>
    public EqpStateChangedEvent(AbortReason abortReason = AbortReason.None)
    {
        // Stored as given. This constructor never checks the reason against any state, so the
        // caller must keep it None except for Aborted.
        AbortReason = abortReason;
    }

    /// <summary>
    /// 导致 <see cref="EquipmentState.Aborted"/> 进入的具体原因；
    /// 其余状态下保持 <see cref="AbortReason.None"/>。
    /// Web SSE 端可据此渲染"暂停原因"图标/文案
    /// （急停 / 门禁 / resume-dispatch 超时 / 状态同步超时）。
    /// </summary>
    public AbortReason AbortReason { get; }
}
