/*
 * Exposes a single double, Flow, as recipe item 0 through IRecipeNode, so RecipeJson can read,
 * write and range-check it by index. The getter, the setter and the static metadata array must
 * keep the same index order. The node has no child parts, so GetRecipePart rejects every index.
 */
namespace BRAVANIA.Equipment.Recipes;

public class MfcRecipe : IRecipeNode
{
    [RecipeItem("流量", Unit = "sccm", Min = 0)]
    public double Flow { get; set; }
    IReadOnlyList<RecipeItemInfo> IRecipeNode.RecipeItems => __bravaniaRecipeItems;
    IReadOnlyList<RecipePartInfo> IRecipeNode.RecipeParts => __bravaniaRecipeParts;
    object? IRecipeNode.GetRecipeItem(int index) => index switch
    {
        0 => Flow,
        _ => throw new ArgumentOutOfRangeException(nameof(index))
    };
    void IRecipeNode.SetRecipeItem(int index, object? value)
    {
        switch (index)
        {
            case 0: Flow = RecipeValue.ConvertTo<double>(value); return;
            default: throw new ArgumentOutOfRangeException(nameof(index));
        }
    }
    IRecipeNode IRecipeNode.GetRecipePart(int index) => throw new ArgumentOutOfRangeException(nameof(index));
    /// <summary>
    /// Min 0 with no Max means ValidateValue rejects a negative flow such as -5 sccm and accepts
    /// any non-negative value.
    /// </summary>
    private static readonly RecipeItemInfo[] __bravaniaRecipeItems = [new RecipeItemInfo("Flow","流量",typeof(double),"sccm",0,null,true,false,0)];
    private static readonly RecipePartInfo[] __bravaniaRecipeParts = Array.Empty<RecipePartInfo>();
}
