/*
 * Attribute that marks one property as a recipe item, with its name, unit, bounds, flags and sort
 * order.
 */
namespace BRAVANIA.Equipment.Recipes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class RecipeItemAttribute : Attribute
{
    public RecipeItemAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; }

    public string Unit { get; set; } = string.Empty;
    /// <summary>
    /// Both bounds default to NaN, and any comparison with NaN is false, so readers must test
    /// double.IsNaN to find an unset bound.
    /// </summary>
    public double Min { get; set; } = double.NaN;
    public double Max { get; set; } = double.NaN;
    public bool Required { get; set; } = true;
    public bool ReadOnly { get; set; }
    public int Order { get; set; }
}
