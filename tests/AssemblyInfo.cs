// EquipmentOperation, StationActionImplementations and the part catalog hold process-wide state.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
