using BRAVANIA.Equipment.Cfg;

namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// 部件引用：路径、类型与显示名。
/// </summary>
public sealed record PartReference(string Path, string Type, string DisplayName);
