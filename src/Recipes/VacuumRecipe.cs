/*
 * Describes twelve vacuum settings through IRecipeNode indexes 0 to 11: pressures, timeouts, valve
 * openings, purge and leak-check parameters, and vent flow. The defaults on the first three
 * properties apply only to a fresh instance. RecipeJson.Populate still demands those keys in the
 * JSON, because their metadata marks them required. The four nullable settings are optional and
 * may be absent or JSON null, and ValidateValue then skips their range check. GetRecipeItem,
 * SetRecipeItem and the metadata array share one index order.
 */
namespace BRAVANIA.Equipment.Recipes;

public class VacuumRecipe : IRecipeNode
{
    [RecipeItem("目标压力", Unit = "Pa", Min = 0.1, Order = 10)]
    public double TargetPressure { get; set; } = 10;
    [RecipeItem("抽真空超时", Unit = "s", Min = 1, Order = 20)]
    public double PumpTimeout { get; set; } = 60;
    [RecipeItem("破真空超时", Unit = "s", Min = 1, Order = 30)]
    public double VentTimeout { get; set; } = 60;
    [RecipeItem("到压稳定", Unit = "s", Min = 0, Order = 40)]
    public double SettleTime { get; set; }
    /// <summary>
    /// With Required = false, a JSON null converts to null, while an absent key leaves the
    /// property's current value, which is null on a fresh instance.
    /// </summary>
    [RecipeItem("慢抽门槛", Unit = "Pa", Min = 0, Required = false, Order = 50)]
    public double? SlowPumpThreshold { get; set; }
    [RecipeItem("慢抽开度", Unit = "%", Min = 0, Max = 100, Required = false, Order = 60)]
    public double? SlowPumpPosition { get; set; }
    [RecipeItem("快抽开度", Unit = "%", Min = 0, Max = 100, Required = false, Order = 70)]
    public double? FastPumpPosition { get; set; }
    [RecipeItem("节流阀开度", Unit = "%", Min = 0, Max = 100, Required = false, Order = 80)]
    public double? ThrottlePosition { get; set; }
    [RecipeItem("循环吹扫次数", Min = 0, Order = 90)]
    public int CyclePurgeCount { get; set; }
    [RecipeItem("检漏抽空时间", Unit = "s", Min = 0, Order = 100)]
    public double LeakPumpTime { get; set; }
    [RecipeItem("检漏保持时间", Unit = "s", Min = 0, Order = 110)]
    public double LeakHoldTime { get; set; }
    [RecipeItem("氮气破空流量", Unit = "sccm", Min = 0, Order = 120)]
    public double NitrogenVentFlow { get; set; }
    IReadOnlyList<RecipeItemInfo> IRecipeNode.RecipeItems => __bravaniaRecipeItems;
    IReadOnlyList<RecipePartInfo> IRecipeNode.RecipeParts => __bravaniaRecipeParts;
    /// <summary>
    /// The (object) cast on the CyclePurgeCount arm makes object the common type of the switch. The
    /// count is therefore boxed as an int rather than widened alongside the double and double?
    /// arms.
    /// </summary>
    object? IRecipeNode.GetRecipeItem(int index) => index switch
    {
        0 => TargetPressure,
        1 => PumpTimeout,
        2 => VentTimeout,
        3 => SettleTime,
        4 => SlowPumpThreshold,
        5 => SlowPumpPosition,
        6 => FastPumpPosition,
        7 => ThrottlePosition,
        8 => (object)CyclePurgeCount,
        9 => LeakPumpTime,
        10 => LeakHoldTime,
        11 => NitrogenVentFlow,
        _ => throw new ArgumentOutOfRangeException(nameof(index))
    };
    void IRecipeNode.SetRecipeItem(int index, object? value)
    {
        switch (index)
        {
            case 0: TargetPressure = RecipeValue.ConvertTo<double>(value); return;
            case 1: PumpTimeout = RecipeValue.ConvertTo<double>(value); return;
            case 2: VentTimeout = RecipeValue.ConvertTo<double>(value); return;
            case 3: SettleTime = RecipeValue.ConvertTo<double>(value); return;
            case 4: SlowPumpThreshold = RecipeValue.ConvertTo<double?>(value); return;
            case 5: SlowPumpPosition = RecipeValue.ConvertTo<double?>(value); return;
            case 6: FastPumpPosition = RecipeValue.ConvertTo<double?>(value); return;
            case 7: ThrottlePosition = RecipeValue.ConvertTo<double?>(value); return;
            // A JSON number with a fraction, such as 2.5, makes GetInt32 throw FormatException,
            // which RecipeJson reports as an invalid value for this field.
            case 8: CyclePurgeCount = RecipeValue.ConvertTo<int>(value); return;
            case 9: LeakPumpTime = RecipeValue.ConvertTo<double>(value); return;
            case 10: LeakHoldTime = RecipeValue.ConvertTo<double>(value); return;
            case 11: NitrogenVentFlow = RecipeValue.ConvertTo<double>(value); return;
            default: throw new ArgumentOutOfRangeException(nameof(index));
        }
    }
    IRecipeNode IRecipeNode.GetRecipePart(int index) => throw new ArgumentOutOfRangeException(nameof(index));
    /// <summary>
    /// The four position entries are the only ones with an upper bound, so 120 % fails the maximum
    /// check while 0 to 100 passes. TargetPressure's 0.1 floor rejects 0.05 Pa.
    /// </summary>
    private static readonly RecipeItemInfo[] __bravaniaRecipeItems = [new RecipeItemInfo("TargetPressure","目标压力",typeof(double),"Pa",0.1,null,true,false,10),new RecipeItemInfo("PumpTimeout","抽真空超时",typeof(double),"s",1,null,true,false,20),new RecipeItemInfo("VentTimeout","破真空超时",typeof(double),"s",1,null,true,false,30),new RecipeItemInfo("SettleTime","到压稳定",typeof(double),"s",0,null,true,false,40),new RecipeItemInfo("SlowPumpThreshold","慢抽门槛",typeof(double?),"Pa",0,null,false,false,50),new RecipeItemInfo("SlowPumpPosition","慢抽开度",typeof(double?),"%",0,100,false,false,60),new RecipeItemInfo("FastPumpPosition","快抽开度",typeof(double?),"%",0,100,false,false,70),new RecipeItemInfo("ThrottlePosition","节流阀开度",typeof(double?),"%",0,100,false,false,80),new RecipeItemInfo("CyclePurgeCount","循环吹扫次数",typeof(int),"",0,null,true,false,90),new RecipeItemInfo("LeakPumpTime","检漏抽空时间",typeof(double),"s",0,null,true,false,100),new RecipeItemInfo("LeakHoldTime","检漏保持时间",typeof(double),"s",0,null,true,false,110),new RecipeItemInfo("NitrogenVentFlow","氮气破空流量",typeof(double),"sccm",0,null,true,false,120)];
    private static readonly RecipePartInfo[] __bravaniaRecipeParts = Array.Empty<RecipePartInfo>();
}
