/*
 * Immutable outcome of an equipment command, carrying status, code, message, the affected resource
 * and an optional exception, with one factory method per status so callers do not assemble the
 * fields by hand.
 */
namespace BRAVANIA.Equipment.Capabilities;

public sealed record EqpCommandResult(
    EqpCommandStatus Status,
    string Code,
    string Message,
    string Resource,
    Exception? Exception = null)
{
    /// <summary>
    /// Only Succeeded counts as success; Rejected, Cancelled and Faulted all give false.
    /// </summary>
    public bool IsSuccess => Status == EqpCommandStatus.Succeeded;

    public static EqpCommandResult Succeeded(
        string resource,
        string code = "Succeeded",
        string message = "") =>
        new(EqpCommandStatus.Succeeded, code, message, resource);

    public static EqpCommandResult Rejected(
        string resource,
        string code,
        string message) =>
        new(EqpCommandStatus.Rejected, code, message, resource);

    /// <summary>
    /// The code is fixed to "Cancelled"; callers can override only the message.
    /// </summary>
    public static EqpCommandResult Cancelled(
        string resource,
        string message = "操作已取消") =>
        new(EqpCommandStatus.Cancelled, "Cancelled", message, resource);

    /// <summary>
    /// Faulted is the only factory that can attach an exception.
    /// </summary>
    public static EqpCommandResult Faulted(
        string resource,
        string code,
        string message,
        Exception? exception = null) =>
        new(EqpCommandStatus.Faulted, code, message, resource, exception);
}
