using System;
using System.Collections.Generic;
using System.Linq;

namespace BRAVANIA.Plugin.SDK.Behavior
{
    /// <summary>
    /// Equipment-scoped snapshot built from MachineBehaviorDef + StateFlow project metadata.
    /// </summary>
    public sealed record MachineBehaviorSnapshot
    {
        /// <summary>
        /// Globally unique identifier of the snapshot.
        /// </summary>
        public required string SnapshotId { get; init; }

        /// <summary>
        /// Identifier of the machine (equipment instance ID).
        /// </summary>
        public required string MachineId { get; init; }

        /// <summary>
        /// Identifier of the machine family.
        /// </summary>
        public required string MachineFamilyId { get; init; }

        /// <summary>
        /// Version of the machine family.
        /// </summary>
        public required string MachineFamilyVersion { get; init; }

        /// <summary>
        /// Identifier of the StateFlow project used for this snapshot.
        /// </summary>
        public required Guid ProjectId { get; init; }

        /// <summary>
        /// Version of the StateFlow project used for this snapshot.
        /// </summary>
        public required string ProjectVersion { get; init; }

        /// <summary>
        /// Mapping from each EquipmentState to its bound StateFlow flow definition.
        /// </summary>
        public IReadOnlyDictionary<BRAVANIA.Equipment.States.EquipmentState, StateFlowBindingDef> FlowSlots { get; init; } = new Dictionary<BRAVANIA.Equipment.States.EquipmentState, StateFlowBindingDef>();
    }
}
