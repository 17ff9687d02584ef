/*
 * Maps three settings (an enable flag, a power and a power offset) onto IRecipeNode indexes 0 to 2
 * for RecipeJson to serialize, populate and validate. The switch arms in GetRecipeItem and
 * SetRecipeItem and the entries in the metadata array share one index order. Adding or reordering
 * a property therefore means changing all three together. The node has no child parts.
 */
namespace BRAVANIA.Equipment.Recipes;

public class PlasmaPowerRecipe : IRecipeNode
{
    [RecipeItem("使能", Order = 10)]
    public bool Enabled { get; set; }
    [RecipeItem("功率", Unit = "W", Min = 0, Order = 20)]
    public double Power { get; set; }
    [RecipeItem("功率偏置", Unit = "W", Order = 30)]
    public double Offset { get; set; }
    IReadOnlyList<RecipeItemInfo> IRecipeNode.RecipeItems => __bravaniaRecipeItems;
    IReadOnlyList<RecipePartInfo> IRecipeNode.RecipeParts => __bravaniaRecipeParts;
    object? IRecipeNode.GetRecipeItem(int index) => index switch
    {
        0 => Enabled,
        1 => Power,
        2 => Offset,
        _ => throw new ArgumentOutOfRangeException(nameof(index))
    };
    void IRecipeNode.SetRecipeItem(int index, object? value)
    {
        switch (index)
        {
            case 0: Enabled = RecipeValue.ConvertTo<bool>(value); return;
            case 1: Power = RecipeValue.ConvertTo<double>(value); return;
            case 2: Offset = RecipeValue.ConvertTo<double>(value); return;
            default: throw new ArgumentOutOfRangeException(nameof(index));
        }
    }
    IRecipeNode IRecipeNode.GetRecipePart(int index) => throw new ArgumentOutOfRangeException(nameof(index));
    /// <summary>
    /// Only Power has a lower bound, so a negative Offset passes. Enabled has no bounds, so
    /// ValidateValue returns before it would try a numeric conversion of the bool.
    /// </summary>
    private static readonly RecipeItemInfo[] __bravaniaRecipeItems = [new RecipeItemInfo("Enabled","使能",typeof(bool),"",null,null,true,false,10),new RecipeItemInfo("Power","功率",typeof(double),"W",0,null,true,false,20),new RecipeItemInfo("Offset","功率偏置",typeof(double),"W",null,null,true,false,30)];
    private static readonly RecipePartInfo[] __bravaniaRecipeParts = Array.Empty<RecipePartInfo>();
}
