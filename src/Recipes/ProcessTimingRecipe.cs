/*
 * Holds five timing and cooling settings as doubles, exposed through IRecipeNode indexes 0 to 4.
 * RecipeJson reads each value with GetRecipeItem, writes parsed JSON back with SetRecipeItem, and
 * checks the result against the matching metadata entry. For that reason the switch arms and the
 * array below must list the properties in the same order. All five are required and floored at 0,
 * and none has an upper bound.
 */
namespace BRAVANIA.Equipment.Recipes;

public class ProcessTimingRecipe : IRecipeNode
{
    [RecipeItem("通气时间", Unit = "s", Min = 0, Order = 10)]
    public double GasTime { get; set; }
    [RecipeItem("功率时间", Unit = "s", Min = 0, Order = 20)]
    public double PowerTime { get; set; }
    [RecipeItem("步骤时间", Unit = "s", Min = 0, Order = 30)]
    public double StepTime { get; set; }
    [RecipeItem("降温目标", Unit = "℃", Min = 0, Order = 40)]
    public double CoolTarget { get; set; }
    [RecipeItem("降温时间", Unit = "s", Min = 0, Order = 50)]
    public double CoolTime { get; set; }
    IReadOnlyList<RecipeItemInfo> IRecipeNode.RecipeItems => __bravaniaRecipeItems;
    IReadOnlyList<RecipePartInfo> IRecipeNode.RecipeParts => __bravaniaRecipeParts;
    object? IRecipeNode.GetRecipeItem(int index) => index switch
    {
        0 => GasTime,
        1 => PowerTime,
        2 => StepTime,
        3 => CoolTarget,
        4 => CoolTime,
        _ => throw new ArgumentOutOfRangeException(nameof(index))
    };
    /// <summary>
    /// Each value goes through RecipeValue.ConvertTo&lt;double&gt;, so a JSON number such as 12.5
    /// is read with GetDouble. A JSON null for these non-nullable doubles throws
    /// InvalidCastException, which RecipeJson turns into a JsonException.
    /// </summary>
    void IRecipeNode.SetRecipeItem(int index, object? value)
    {
        switch (index)
        {
            case 0: GasTime = RecipeValue.ConvertTo<double>(value); return;
            case 1: PowerTime = RecipeValue.ConvertTo<double>(value); return;
            case 2: StepTime = RecipeValue.ConvertTo<double>(value); return;
            case 3: CoolTarget = RecipeValue.ConvertTo<double>(value); return;
            case 4: CoolTime = RecipeValue.ConvertTo<double>(value); return;
            default: throw new ArgumentOutOfRangeException(nameof(index));
        }
    }
    IRecipeNode IRecipeNode.GetRecipePart(int index) => throw new ArgumentOutOfRangeException(nameof(index));
    private static readonly RecipeItemInfo[] __bravaniaRecipeItems = [new RecipeItemInfo("GasTime","通气时间",typeof(double),"s",0,null,true,false,10),new RecipeItemInfo("PowerTime","功率时间",typeof(double),"s",0,null,true,false,20),new RecipeItemInfo("StepTime","步骤时间",typeof(double),"s",0,null,true,false,30),new RecipeItemInfo("CoolTarget","降温目标",typeof(double),"℃",0,null,true,false,40),new RecipeItemInfo("CoolTime","降温时间",typeof(double),"s",0,null,true,false,50)];
    private static readonly RecipePartInfo[] __bravaniaRecipeParts = Array.Empty<RecipePartInfo>();
}
