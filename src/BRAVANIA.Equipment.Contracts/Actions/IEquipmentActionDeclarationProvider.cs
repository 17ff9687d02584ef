/*
 * Defines a contract that exposes a part type string and its list of action declarations.
 */
using System.Collections.Generic;

namespace BRAVANIA.Equipment.Actions
{
    public interface IEquipmentActionDeclarationProvider
    {
        string PartType { get; }

        IReadOnlyList<EquipmentActionDeclaration> GetDeclarations();
    }
}
