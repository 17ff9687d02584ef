namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 生产物品：来源选择项与单个生产单元身份。
/// </summary>
public sealed record ProdItem(
    /// <summary>来源选择项标识；只支持精确来源选择项。</summary>
    string SelectionId,
    /// <summary>Equipment 已派生出的单个生产单元身份。</summary>
    ProductionUnitIdentity Unit,
    /// <summary>RecipeSlot 的 expected_type；未加载或无 Codebook 时为 null。</summary>
    string? ExpectedType,
    /// <summary>expected_type 解码后的条件；匿名插位或不适用 Codebook 为 null。</summary>
    IReadOnlyDictionary<string, string>? ExpectedConditions);
