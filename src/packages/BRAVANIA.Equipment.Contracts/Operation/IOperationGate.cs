/*
 * Decides whether operation commands may run, based on readiness, control authority and operation
 * mode. CanExecute returns a decision and EnsureCanExecute returns nothing. Both assume an HMI
 * source unless told otherwise. Each authority request returns an authority snapshot.
 */
namespace BRAVANIA.Equipment.Operation;

public interface IOperationGate
{
    bool IsReady { get; }
    string ReadinessReason { get; }
    CtrlAuthoritySnapshot Authority { get; }
    OperationMode CurrentMode { get; }

    OperationDecision CanExecute(
        OperationCommand command,
        CommandSource source = CommandSource.Hmi);

    void EnsureCanExecute(
        OperationCommand command,
        CommandSource source = CommandSource.Hmi);

    CtrlAuthoritySnapshot RequestLocal(
        string owner,
        string? reason = null);

    CtrlAuthoritySnapshot RequestRemote(
        string owner,
        string? reason = null);

    /// <summary>
    /// Lock is the only authority call whose reason is required; the others accept null.
    /// </summary>
    CtrlAuthoritySnapshot Lock(
        string owner,
        string reason);

    CtrlAuthoritySnapshot Unlock(
        string owner,
        string? reason = null);

    OperationDecision SwitchMode(OperationMode targetMode);
}
