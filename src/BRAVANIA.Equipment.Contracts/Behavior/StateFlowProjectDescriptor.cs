using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace BRAVANIA.Plugin.SDK.Behavior
{


    /// <summary>
    /// Project-level metadata extracted from a StateFlow JSON project definition.
    /// </summary>
    public sealed record StateFlowProjectDescriptor
    {
        /// <summary>
        /// Identifier of the StateFlow project.
        /// </summary>
        public required Guid ProjectId { get; init; }

        /// <summary>
        /// Version string declared by the StateFlow project.
        /// </summary>
        public required string ProjectVersion { get; init; }

        /// <summary>
        /// Flow IDs declared by the StateFlow project mapped to their readable names.
        /// Forms the constraint set against which StateFlowBindingDef.FlowId is validated.
        /// </summary>
        public IReadOnlyDictionary<Guid, string> Flows { get; init; } = new Dictionary<Guid, string>();

        /// <summary>
        /// Flow IDs whose Entry/Exit nodes contain raw data (none,signal,dint,real) endpoints.
        /// </summary>
        public IReadOnlySet<Guid> RawEndpointFlowIds { get; init; } = new HashSet<Guid>();
    }
}
