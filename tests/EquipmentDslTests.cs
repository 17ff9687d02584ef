/*
 * Tests EqpDslBuilder declarations. Declare builds TestMachine with one "Load" station and one
 * "chamber" module, and each test fills the module through its callback. The tests check nested
 * parts and dotted part paths, components with JSON extras, parameters, the deduplication of
 * hardware resources, blank keys, and the stable ids derived for modules and parts.
 */
using System.Text.Json;
using BRAVANIA.Core.Hardware;
using BRAVANIA.Equipment.Cfg;
using BRAVANIA.Equipment.Parts;
using BRAVANIA.Plugin.SDK.Hardware;
using Xunit;

namespace BRAVANIA.Equipment.Tests;

public sealed class EquipmentDslTests
{
    private static EquipmentOptions Declare(Action<ModuleDslBuilder> module) =>
        EqpDslBuilder.Create(new TestMachine(), "Coater", "Plasma coater")
            .Station("Load", "Load station", station => station.Module("chamber", "Chamber", module))
            .Build();

    [Fact]
    public void The_dsl_declares_stations_modules_parts_and_components()
    {
        // The nested Part call declares "lid.hinge" first, so PartPath can attach "pin" beneath
        // it. Enumeration is expected to give the paths parent before child.
        var options = Declare(module => module
            .Template("vac-chamber")
            .Part("lid", "plain", "Lid", part => part.Parameter("travel", "12").Part("hinge", "plain"))
            .PartPath("lid.hinge.pin", "plain")
            .Component("vent", EqpComponentTypes.SingleSolenoidValve, component => component.Extra("coil", new { Volts = 24 }))
            .Parameter("baseTemp", 21.5));

        var module = options.Stations.Single().Modules.Single();
        Assert.Equal(("Coater", "Plasma coater", "vac-chamber"), (options.Name, options.Description, module.TemplateId));
        // The expected id is derived from the machine id "Test" and the station and module keys.
        Assert.Equal(StableIds.Module("Test", "Load", "chamber"), module.Id);
        Assert.Equal(["lid", "lid.hinge", "lid.hinge.pin"], options.EnumerateParts().Select(part => part.Path));
        // Part paths and Params keys are expected to match without case ("LID", "Travel").
        Assert.Equal("12", options.GetRequiredPart("LID").Params["Travel"]);
        var component = Assert.Single(module.Components);
        Assert.Equal(("vent", "SingleSolenoidValve"), (component.Name, component.Type));
        // Extra values are expected as JSON elements: the anonymous object { Volts = 24 } is read
        // back through GetProperty.
        Assert.Equal(24, component.Extra["coil"].GetProperty("Volts").GetInt32());
        Assert.Equal(21.5, module.Parameters["baseTemp"].GetDouble());
    }

    [Fact]
    public void Module_ids_are_stable_across_builds_and_keys()
    {
        var first = Declare(_ => { }).Stations[0].Modules[0].Id;
        var second = Declare(_ => { }).Stations[0].Modules[0].Id;

        Assert.Equal(first, second);
        // " Test " and "chamber " give the same id as the trimmed keys, but "Chamber" gives a
        // different one, so trimming applies and case still counts.
        Assert.Equal(StableIds.Module(" Test ", "Load", "chamber "), first);
        // "a"+"bc" and "ab"+"c" must differ, so Derive keeps the parts apart rather than joining
        // them as plain text.
        Assert.NotEqual(StableIds.Derive("a", "bc"), StableIds.Derive("ab", "c"));
        Assert.NotEqual(first, StableIds.Module("Test", "Load", "Chamber"));
    }

    [Fact]
    public void PartPath_needs_its_parents_declared_first()
    {
        // Declaring "lid.hinge.pin" without "lid.hinge" is expected to fail, with the missing
        // parent named in the message.
        Assert.Contains("lid.hinge", Assert.Throws<InvalidOperationException>(
            () => Declare(module => module.Part("lid", "plain").PartPath("lid.hinge.pin", "plain"))).Message);
        Assert.Throws<ArgumentException>(() => Declare(module => module.PartPath(" . ", "plain")));
        // The padded path is trimmed, and a single-segment path yields a part whose Id is that
        // segment.
        Assert.Equal("pump", Declare(module => module.PartPath(" pump ", "plain")).GetRequiredPart("pump").Id);
    }

    [Fact]
    public void Resources_drop_blank_keys_and_duplicates_that_differ_only_in_case()
    {
        // Of five refs, the second matches the first except for the case of its key and is
        // dropped. The third differs in kind and is kept. The blank key and the null are dropped.
        // The first spelling survives.
        var options = Declare(module => module.Resources(
            new HardwareResourceRef(HardwareResourceKeyKind.DigitalOutput, "Hardware:0.DO1"),
            new HardwareResourceRef(HardwareResourceKeyKind.DigitalOutput, "hardware:0.do1"),
            new HardwareResourceRef(HardwareResourceKeyKind.DigitalInput, "Hardware:0.DO1"),
            new HardwareResourceRef(HardwareResourceKeyKind.DigitalInput, " "),
            null!));

        Assert.Equal(
            [new(HardwareResourceKeyKind.DigitalOutput, "Hardware:0.DO1"), new HardwareResourceRef(HardwareResourceKeyKind.DigitalInput, "Hardware:0.DO1")],
            options.Stations[0].Modules[0].HardwareResources);
    }

    [Fact]
    public void Blank_parameter_and_extra_keys_are_ignored()
    {
        // Blank keys are expected to be skipped everywhere. A null parameter value is kept under
        // its key as an empty string.
        var module = Declare(module => module
            .Parameter(" ", 1)
            .Component("io", EqpComponentTypes.IoGroup, component => component.Extra("", 1))
            .Part("lid", "plain", configure: part => part.Parameter("", "x").Parameter("mode", null!)))
            .Stations[0].Modules[0];

        Assert.Empty(module.Parameters);
        Assert.Empty(module.Components[0].Extra);
        Assert.Equal(["mode"], module.Parts[0].Params.Keys);
        Assert.Equal(string.Empty, module.Parts[0].Params["mode"]);
    }

    [Fact]
    public void Part_stable_ids_derive_from_the_path()
    {
        Assert.Equal(StableId.FromPath("lid.hinge"), StableId.FromPath("lid.hinge"));
        Assert.NotEqual(StableId.FromPath("lid.hinge"), StableId.FromPath("lid.Hinge"));
        // The part id is expected to be the MD5 of the UTF-8 text "BRAVANIA.Part:" plus the path,
        // read as a Guid. This is why "lid.Hinge" differs from "lid.hinge".
        Assert.Equal(
            new Guid(System.Security.Cryptography.MD5.HashData("BRAVANIA.Part:lid"u8.ToArray())),
            StableId.FromPath("lid"));
    }
}
