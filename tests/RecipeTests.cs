/*
 * These tests check that RecipeJson turns recipe nodes into JSON and back again, and how it
 * rejects bad input. A recipe node exposes its values through IRecipeNode as an indexed list of
 * items and a list of nested parts. Serialize and Populate walk those lists, and Clone uses a
 * factory for the new node. ChamberRecipe implements the interface by hand so that one small node
 * covers a read-only item, an optional item, a ranged item and a nested part. The last test checks
 * RecipeValue.ConvertTo, which the item setters use to turn JSON elements or text into the item's
 * CLR type.
 */
using System.Text.Json;
using BRAVANIA.Equipment.Recipes;
using Xunit;

namespace BRAVANIA.Equipment.Tests;

public sealed class RecipeTests
{
    /// <summary>A recipe with a read-only item, an optional item and a part, declared as the generated recipes are.</summary>
    private sealed class ChamberRecipe : IRecipeNode
    {
        public string Name { get; set; } = "fixed";
        public int? Note { get; set; }
        public double Temperature { get; set; } = 20;
        public MfcRecipe Gas { get; } = new();

        /// <summary>
        /// The position of each entry is the index that GetRecipeItem and SetRecipeItem receive, so
        /// this order must match the switch and if-chain below: 0 Name, 1 Note, 2 Temperature.
        /// </summary>
        IReadOnlyList<RecipeItemInfo> IRecipeNode.RecipeItems { get; } =
        [
            new("Name", "名称", typeof(string), "", null, null, true, true, 0),
            new("Note", "备注", typeof(int?), "", null, null, false, false, 1),
            new("Temperature", "温度", typeof(double), "℃", -20, 300, true, false, 2),
        ];
        IReadOnlyList<RecipePartInfo> IRecipeNode.RecipeParts { get; } = [new("Gas", "气体", typeof(MfcRecipe), 0)];
        /// <summary>
        /// Index 0 returns Name and 1 returns Note; every other index, in practice 2, returns
        /// Temperature.
        /// </summary>
        object? IRecipeNode.GetRecipeItem(int index) => index switch { 0 => Name, 1 => Note, _ => Temperature };
        void IRecipeNode.SetRecipeItem(int index, object? value)
        {
            // Each branch converts the incoming value to the property's own type, so a JSON
            // element, a number or text all land as a string, int? or double.
            if (index == 0) Name = RecipeValue.ConvertTo<string>(value)!;
            else if (index == 1) Note = RecipeValue.ConvertTo<int?>(value);
            else Temperature = RecipeValue.ConvertTo<double>(value);
        }
        /// <summary>
        /// There is only one part, so the index is not checked.
        /// </summary>
        IRecipeNode IRecipeNode.GetRecipePart(int index) => Gas;
    }

    [Fact]
    public void A_recipe_round_trips_through_json_and_clones()
    {
        var recipe = new VacuumRecipe { TargetPressure = 5, SlowPumpPosition = 40, CyclePurgeCount = 3 };

        var json = RecipeJson.Serialize(recipe);
        // Clone takes a factory so it can build the new node itself; the cast assumes the factory
        // returns the same type.
        var clone = (VacuumRecipe)RecipeJson.Clone(recipe, () => new VacuumRecipe());

        Assert.Equal(5, JsonDocument.Parse(json).RootElement.GetProperty("TargetPressure").GetDouble());
        Assert.NotSame(recipe, clone);
        // FastPumpPosition was never set, so the expected value is null: an unset optional item
        // stays null through the round trip.
        Assert.Equal((5d, 40d, 3, (double?)null), (clone.TargetPressure, clone.SlowPumpPosition, clone.CyclePurgeCount, clone.FastPumpPosition));
        // Serializing the clone gives the same text as the source, so the round trip keeps every
        // value that was written.
        Assert.Equal(json, RecipeJson.Serialize(clone));
    }

    [Fact]
    public void Parts_are_nested_objects_and_read_only_items_are_not_written()
    {
        var recipe = new ChamberRecipe { Temperature = 80 };
        recipe.Gas.Flow = 12;

        var json = RecipeJson.Serialize(recipe);
        // Name is preset to "kept" and is absent from the JSON, so Populate has to leave it alone.
        var copy = new ChamberRecipe { Name = "kept" };
        RecipeJson.Populate(copy, json);

        Assert.DoesNotContain("\"Name\"", json);
        Assert.Equal(("kept", 80d, 12d, (int?)null), (copy.Name, copy.Temperature, copy.Gas.Flow, copy.Note));
    }

    /// <summary>
    /// Each case must raise a JsonException whose message contains the expected fragment. Nested
    /// fields are named by a dotted path such as Gas.Flow. The first three cases leave out a
    /// required part or item, and the next two add unknown fields. The rest send a read-only item,
    /// a value of 301 above Temperature's 300 limit, a flow of -1, text or null for a double, an
    /// array where the part object belongs, and an array as the root.
    /// </summary>
    [Theory]
    [InlineData("{\"Temperature\":20}", "Gas")]
    [InlineData("{\"Note\":1,\"Gas\":{\"Flow\":1}}", "Temperature")]
    [InlineData("{\"Temperature\":20,\"Gas\":{}}", "Gas.Flow")]
    [InlineData("{\"Temperature\":20,\"Gas\":{\"Flow\":1},\"Pressure\":3}", "Pressure")]
    [InlineData("{\"Temperature\":20,\"Gas\":{\"Flow\":1,\"Valve\":1}}", "Gas.Valve")]
    [InlineData("{\"Name\":\"x\",\"Temperature\":20,\"Gas\":{\"Flow\":1}}", "只读")]
    [InlineData("{\"Temperature\":301,\"Gas\":{\"Flow\":1}}", "最大值")]
    [InlineData("{\"Temperature\":20,\"Gas\":{\"Flow\":-1}}", "最小值")]
    [InlineData("{\"Temperature\":\"hot\",\"Gas\":{\"Flow\":1}}", "Temperature")]
    [InlineData("{\"Temperature\":null,\"Gas\":{\"Flow\":1}}", "Temperature")]
    [InlineData("{\"Temperature\":20,\"Gas\":[]}", "Gas")]
    [InlineData("[]", "根")]
    public void Populate_refuses_missing_unknown_read_only_out_of_range_and_mistyped_fields(string json, string named)
    {
        var ex = Assert.Throws<JsonException>(() => RecipeJson.Populate(new ChamberRecipe(), json));

        Assert.Contains(named, ex.Message);
    }

    [Fact]
    public void Serialize_refuses_values_outside_their_range()
    {
        // Range checks also run when writing, so a TargetPressure of 0 fails Serialize with a
        // message that names the field.
        Assert.Contains("TargetPressure", Assert.Throws<JsonException>(() => RecipeJson.Serialize(new VacuumRecipe { TargetPressure = 0 })).Message);
        // Blank text fails with ArgumentException, not JsonException, so it is caught before any
        // parsing.
        Assert.Throws<ArgumentException>(() => RecipeJson.Populate(new MfcRecipe(), " "));
    }

    [Fact]
    public void Every_generated_recipe_populates_from_its_own_json()
    {
        IRecipeNode[] recipes = [new MfcRecipe { Flow = 3 }, new PlasmaPowerRecipe { Enabled = true, Power = 300, Offset = -5 }, new ProcessTimingRecipe { StepTime = 9 }];

        foreach (var recipe in recipes)
        {
            // Each recipe type needs a public parameterless constructor to be created here.
            var copy = (IRecipeNode)Activator.CreateInstance(recipe.GetType())!;
            RecipeJson.Populate(copy, RecipeJson.Serialize(recipe));
            Assert.Equal(RecipeJson.Serialize(recipe), RecipeJson.Serialize(copy));
        }
    }

    private enum Mode { Slow, Fast }

    [Fact]
    public void RecipeValue_converts_json_numbers_text_enums_and_nulls()
    {
        Assert.Equal(2.5, RecipeValue.ConvertTo<double>(JsonSerializer.SerializeToElement(2.5)));
        Assert.Equal(7, RecipeValue.ConvertTo<int>("7"));
        // Enum text is matched without regard to case, so "fast" gives Mode.Fast.
        Assert.Equal(Mode.Fast, RecipeValue.ConvertTo<Mode>("fast"));
        // A number is read as the enum's underlying value, so 1 gives Mode.Fast.
        Assert.Equal(Mode.Fast, RecipeValue.ConvertTo<Mode>(JsonSerializer.SerializeToElement(1)));
        Assert.Null(RecipeValue.ConvertTo<double?>(JsonSerializer.SerializeToElement<object?>(null)));
        // A null can only become null for a nullable target; for double it throws
        // InvalidCastException.
        Assert.Throws<InvalidCastException>(() => RecipeValue.ConvertTo<double>(null));
        Assert.Throws<FormatException>(() => RecipeValue.ConvertTo<int>("seven"));
    }
}
