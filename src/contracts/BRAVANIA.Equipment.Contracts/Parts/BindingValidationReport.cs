using System;
using System.Collections.Generic;
using System.Linq;

namespace BRAVANIA.Equipment.Parts;

/// <summary>一条"设备静态绑定对象图"校验问题。</summary>
/// <param name="Code">稳定枚举：missing / cycle / duplicate / capability-mismatch / transport-constraint / unbound。</param>
/// <param name="Path">问题落在绑定树的位置（如 RobotEquipment.Robot 或 AggregatePartResolver[0].Source）。</param>
/// <param name="Severity">严重度。</param>
/// <param name="Message">人类可读说明。</param>
public sealed record BindingValidationIssue(string Code, string Path, BindingValidationSeverity Severity, string Message);

/// <summary>只读校验报告：零部件组合绑定 / 聚合 part 源 / 编译插件覆盖率校验，结合 <c>EquipmentTemplateProfile</c> 的能力声明。</summary>
public sealed class BindingValidationReport
{
    public BindingValidationReport(IEnumerable<BindingValidationIssue> issues)
    {
        // A list passed in is kept as-is rather than copied, and HasErrors is fixed here; any
        // other sequence is copied once. A null sequence throws from ToArray.
        Issues = issues as IReadOnlyList<BindingValidationIssue> ?? issues.ToArray();
        HasErrors = Issues.Any(i => i.Severity == BindingValidationSeverity.Error);
    }

    public IReadOnlyList<BindingValidationIssue> Issues { get; }
    public bool HasErrors { get; }

    public string Summary()
    {
        var errors = Issues.Count(i => i.Severity == BindingValidationSeverity.Error);
        // Every issue that is not Error counts as Warn, whatever its severity. For example, 5
        // issues with 2 errors gives "Error 2 / Warn 3".
        return $"绑定校验：{Issues.Count} 条问题（Error {errors} / Warn {Issues.Count - errors}）";
    }

    public override string ToString()
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine(Summary());
        foreach (var issue in Issues)
            sb.AppendLine($"[{issue.Code}][{issue.Severity}] {issue.Path}: {issue.Message}");
        return sb.ToString();
    }
}

/// <summary>
/// Part 能力接口上的可选槽位声明（当前仅 <c>IToolChange</c>）：标注后绑定校验对该 Part 缺失不报错，
/// RobotEquipment 为该 Part 暴露 <c>Has{Capability}</c> 布尔 façade；真实件由插件安装时重绑为对应实现。
/// 未标注的 Part 缺失仍由 Equipment 校验为 error。此属性是"运行期校验语义"，不进 definition-json
/// 契约格式；校验层的编译期安全网是 ValidateGenericCoverage 反射
/// 守卫（每类 Equipment 的每个 Part 能力接口必须有对应桩）。
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class OptionalSlotAttribute : Attribute;

/// <summary>
/// Equipment 类型上声明通用 Part 槽位：字段类型须为 <see cref="IPart"/>（单槽）或 <see cref="IReadOnlyList{T}"/>
/// （多槽；未填槽位元素为 default/null，插件/用户填充）；哪些 Part 真正实现 <paramref name="Capability"/>，
/// 是构造期编译绑定（<c>EquipmentModelBuilder.BuildPartBindings</c>）的事。多槽 <c>Multiple</c> 元素顺序 = 契约顺序 = 绑定顺序。
/// </summary>
/// <remarks>本属性仅支持<b>直接</b>的 Part 属性（单槽 <c>IRobot</c> 或多槽 <c>IReadOnlyList&lt;IAxis&gt;</c>）。
/// 类似 <c>IVisionController.Camera</c> 这种<b>组合式</b> Part——其真正的底层硬件是 Part 再带 Part
/// （<c>IVisionController</c> 是一个带 <c>ICameraDevice</c> 的更高层 Part）——<b>暂不支持</b>此方式；
/// 对它们请改用 <c>IToolChanger.Devices</c> Part 聚合 + <c>IToolChange</c> 能力判定。</remarks>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class PartReferenceAttribute : Attribute
{
    /// <param name="capability">该 Part 属性类型必须实现的能力接口。</param>
    /// <param name="multiple">true=多槽（类型须 <see cref="IReadOnlyList{T}"/> 且元素实现 <paramref name="capability"/>）；false=单槽（类型须实现 <paramref name="capability"/>）。</param>
    public PartReferenceAttribute(Type capability, bool multiple = false)
    {
        // Capability is stored without checks; the constructor does not confirm that it is an
        // interface or that it matches the property type.
        Capability = capability;
        Multiple = multiple;
    }

    public Type Capability { get; }
    public bool Multiple { get; }
}
