/*
 * Mutable declaration of one part as filled from configuration, with nested child declarations.
 * PartTypeCatalog.Build reads it to create the part.
 */
using BRAVANIA.Equipment.Cfg;

namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// 配置层部件声明；属性具有公共 setter，便于逐字段填充。
/// </summary>
public sealed class PartDecl
{
    public string Id { get; set; } = string.Empty;
    public string? DisplayName { get; set; }
    public string Type { get; set; } = string.Empty;
    public List<PartPortConfiguration> Ports { get; set; } = [];
    public List<PartDecl> Parts { get; set; } = [];
    public Dictionary<string, string> Params { get; set; } =
        new(StringComparer.OrdinalIgnoreCase);
}
