// Stand-in for the platform communication service (a host service, not rebuilt here): the part tree
// needs a non-null ICommService; parts of this library call none of its members.
using BRAVANIA.Core.Abstractions;

namespace BRAVANIA.Stubs;

/// <summary>Plain communication service stand-in.</summary>
public sealed class SimulatedCommService : ICommService;
