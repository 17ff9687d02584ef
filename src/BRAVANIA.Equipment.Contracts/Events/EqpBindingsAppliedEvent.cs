using BRAVANIA.Core.Events;

namespace BRAVANIA.Equipment.Events;

/// <summary>
/// 行为声明已在本实例完成应用的全局事件。
/// </summary>
/// <remarks>
/// <para>事件载荷为空，仅使用基类中的字段。</para>
/// </remarks>
public sealed class EqpBindingsAppliedEvent : BRAVANIAEventBase
{
}
