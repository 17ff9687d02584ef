using System;
using BRAVANIA.Core.Events;
using BRAVANIA.Equipment.Abstractions;

namespace BRAVANIA.Equipment.Events;

/// <summary>
/// Fired after one concrete station has finished binding all of its source-generator
/// action contributions. Runtime code must subscribe to this specific station instance
/// rather than polling, sharing a single equipment-level signal, or treating
/// Definition.CreateEquipment as station action readiness.
/// </summary>
public sealed class StationActionsBoundEvent : BRAVANIAEventBase {
	public IEquipment Equipment { get; }

	public StationActionsBoundEvent(IEquipment equipment) {
		// Null is rejected here, so subscribers can match the event to their own station instance
		// without a null check.
		Equipment = equipment ?? throw new ArgumentNullException(nameof(equipment));
	}
}
