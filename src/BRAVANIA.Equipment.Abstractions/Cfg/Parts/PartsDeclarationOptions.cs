/*
 * Marks the "Parts" configuration path and holds its part declarations, starting as an empty list.
 */
using System.Collections.Generic;
using BRAVANIA.Core.Cfg;

namespace BRAVANIA.Equipment.Parts;

[CfgPath("Parts")]
public sealed class PartsDeclarationOptions
{
    public List<PartDecl> Parts { get; set; } = new();
}
