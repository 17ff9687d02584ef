/*
 * Declares an attribute that can be applied once to a property, is not inherited, and carries a
 * required name plus a settable Order.
 */
namespace BRAVANIA.Equipment.Recipes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class RecipePartAttribute : Attribute
{
    public RecipePartAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; }
    public int Order { get; set; }
}
