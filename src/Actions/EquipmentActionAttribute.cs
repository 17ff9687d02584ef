using System;

namespace BRAVANIA.Equipment.Actions;

/// <summary>
/// 挂在设备类公共执行方法上的显式动作声明（替代旧命名前缀 OWNER_ 隐式发现）。
/// 源方法必须返回 <c>Task&lt;StationRunResult&gt;</c>，否则生成器跳过。
/// <para>长度 ≥ key 切片的方法会由骨架生成器自动派发 <c>&lt;ownerKey&gt;__&lt;Method&gt;</c> 入口名；
/// 生成器推导 record 首参并填充落盘 <c>Actions</c> XML。</para>
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = true)]
public sealed class ActionAttribute : Attribute
{
    /// <summary>
    /// displayName is stored unchecked here; a blank name is only rejected later by the
    /// EquipmentAction constructor.
    /// </summary>
    public ActionAttribute(string displayName)
    {
        DisplayName = displayName;
    }

    /// <summary>动作展示名（生成到 Action/@name 落盘字段；不参与统计边界）。</summary>
    public string DisplayName { get; }
}
