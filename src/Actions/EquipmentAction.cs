using System;

namespace BRAVANIA.Equipment.Actions;

/// <summary>
/// 单个设备动作元数据：稳定键 + 展示名 + 统一执行入口。
/// </summary>
/// <remarks>
/// <para><see cref="Key"/> 由骨架生成器按 <c>&lt;ownerKey&gt;__&lt;Method&gt;</c> 统一蛇形规则自动
/// 派发并按 <c>CReplace</c>（Response 原样保留）替换进 <c>Template/Actions/SkeletonSeedResults.xml</c> 的
/// <c>&lt;Actions&gt;&lt;Action key="..."/&gt;&lt;/Actions&gt;</c> 段；MachineConfig 仅在文件头的
/// <c>&lt;FlowActionBindings&gt;</c> 段保留当前 runId 绑定行，不再承载 Action 骨架，
/// 应用层只信任已注册 Owner 经 <c>IEquipmentActionOwner.DescribeActions</c>
/// 回报的 <see cref="EquipmentActionSet"/>，不直接引用设备类。</para>
/// <para><see cref="ArgsType"/> 仅在源方法首参为 record 类型时由骨架生成器推导；
/// 主流程从 <c>ArgsSkeleton()</c> 构造参数载荷，旧 Flow 迁移入口从 Args 元素推导参数。</para>
/// <para><see cref="RequiresStationRunInput"/> 由源方法签名中的独立 <c>StationRunInput</c> 参数推导；
/// Station run skeleton 只注入 Foundation 的最小调用上下文，不携带 Flow 语义。</para>
/// </remarks>
public sealed record EquipmentAction
{
    private readonly EquipmentActionKey _key;
    private readonly string _name;
    private readonly EquipmentActionHandler _executeAsync;

    public EquipmentAction(
        EquipmentActionKey key,
        string name,
        EquipmentActionHandler executeAsync)
    {
        // A default(EquipmentActionKey) skips the key constructor and has a null Value, so this
        // check is what rejects it.
        if (key.IsEmpty)
            throw new ArgumentException("设备动作键不能为空。", nameof(key));

        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("设备动作显示名不能为空。", nameof(name));

        _key = key;
        // Whitespace-only names were rejected above, so the trimmed name is never empty.
        _name = name.Trim();
        // The handler is the only required delegate; ArgsType and RequiresStationRunInput default
        // to null and false unless set by init.
        _executeAsync = executeAsync ?? throw new ArgumentNullException(nameof(executeAsync));
    }

    public EquipmentActionKey Key => _key;

    public string Name => _name;

    public EquipmentActionHandler ExecuteAsync => _executeAsync;

    public Type? ArgsType { get; init; }

    public bool RequiresStationRunInput { get; init; }
}
