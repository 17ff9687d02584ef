using BRAVANIA.Core.Events;

namespace BRAVANIA.Equipment.Events;

/// <summary>
/// 设备拓扑重建后发出的领域事件。
/// </summary>
public sealed class EqpTopologyRebuiltEvent : BRAVANIAEventBase {
}
