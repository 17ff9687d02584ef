/*
 * Records describing an action's key, display name, default and publish-required flags, and its
 * named, typed input and output parameters.
 */
using System.Collections.Generic;

namespace BRAVANIA.Equipment.Actions;

public sealed record EquipmentActionParameter(string Name, string ValueType, bool Required);

public sealed record EquipmentActionDeclaration(
    EquipmentActionKey ActionKey,
    string DisplayName,
    bool IsDefault,
    bool RequiredForPublish,
    IReadOnlyList<EquipmentActionParameter> Inputs,
    IReadOnlyList<EquipmentActionParameter> Outputs);
