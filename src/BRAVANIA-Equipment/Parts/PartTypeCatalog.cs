using BRAVANIA.Equipment.Cfg;

namespace BRAVANIA.Equipment.Parts;

public sealed record PartTypeDescriptor(string TypeKey, Type ClrType, string DisplayName);
