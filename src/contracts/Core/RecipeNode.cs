/*
 * Immutable metadata that a recipe node returns for each item and each part. RecipeJson uses Key
 * for JSON property names and lookups, and ValueType for serialization. Min and Max are inclusive
 * range limits, while Required and ReadOnly decide what must appear in the file and what may be
 * written from it.
 */
namespace BRAVANIA.Equipment.Recipes;

public sealed class RecipeItemInfo
{
    public RecipeItemInfo(string key, string name, Type valueType, string unit, double? min, double? max, bool required, bool readOnly, int order)
    {
        Key = key;
        Name = name;
        ValueType = valueType;
        Unit = unit;
        Min = min;
        Max = max;
        Required = required;
        ReadOnly = readOnly;
        Order = order;
    }

    public string Key { get; }
    public string Name { get; }
    public Type ValueType { get; }
    public string Unit { get; }
    public double? Min { get; }
    public double? Max { get; }
    public bool Required { get; }
    public bool ReadOnly { get; }
    public int Order { get; }
}

public sealed class RecipePartInfo
{
    public RecipePartInfo(string key, string name, Type recipeType, int order)
    {
        Key = key;
        Name = name;
        RecipeType = recipeType;
        Order = order;
    }

    public string Key { get; }
    public string Name { get; }
    public Type RecipeType { get; }
    public int Order { get; }
}
