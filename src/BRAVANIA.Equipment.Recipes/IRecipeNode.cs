namespace BRAVANIA.Equipment.Recipes;

/// <summary>
/// 配方节点：按序号读写配方项并取得子配方。
/// </summary>
public interface IRecipeNode
{
    /// <summary>配方项元数据。</summary>
    IReadOnlyList<RecipeItemInfo> RecipeItems { get; }

    /// <summary>子配方元数据。</summary>
    IReadOnlyList<RecipePartInfo> RecipeParts { get; }

    /// <summary>读取第 <paramref name="index"/> 个配方项。</summary>
    object? GetRecipeItem(int index);

    /// <summary>写入第 <paramref name="index"/> 个配方项。</summary>
    void SetRecipeItem(int index, object? value);

    /// <summary>取得第 <paramref name="index"/> 个子配方。</summary>
    IRecipeNode GetRecipePart(int index);
}
