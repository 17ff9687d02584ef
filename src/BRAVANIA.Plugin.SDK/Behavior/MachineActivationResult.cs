/*
 * Reports an activation outcome: a success flag, the activation record if any, and errors.
 */
namespace BRAVANIA.Plugin.SDK.Behavior;


public sealed record MachineActivationResult(
    bool Success,
    MachineActivationRecord? Activation,
    IReadOnlyList<string> Errors
);
