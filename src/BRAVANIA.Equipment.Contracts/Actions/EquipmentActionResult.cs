namespace BRAVANIA.Equipment.Actions;

/// <summary>
/// 设备动作执行结果。
/// </summary>
/// <param name="Success">动作是否成功。</param>
/// <param name="Code">结果代码。</param>
/// <param name="Message">结果说明。</param>
/// <param name="FinalState">动作结束时的状态描述。</param>
/// <param name="FailedStep">失败时所在的步骤。</param>
public sealed record EquipmentActionResult(
    bool Success,
    string Code,
    string Message,
    string? FinalState = null,
    string? FailedStep = null)
{
    /// <summary>
    /// 创建成功结果。
    /// </summary>
    /// <param name="finalState">动作结束时的状态描述。</param>
    /// <param name="message">结果说明。</param>
    /// <returns>成功结果。</returns>
    public static EquipmentActionResult Succeeded(string? finalState = null, string message = "")
    {
        // FailedStep is always null on success, and Code is always the fixed string "Succeeded".
        return new EquipmentActionResult(true, "Succeeded", message, finalState, null);
    }

    /// <summary>
    /// 创建失败结果。
    /// </summary>
    /// <param name="code">结果代码。</param>
    /// <param name="message">结果说明。</param>
    /// <param name="failedStep">失败时所在的步骤。</param>
    /// <param name="finalState">动作结束时的状态描述。</param>
    /// <returns>失败结果。</returns>
    public static EquipmentActionResult Failed(string code, string message, string? failedStep = null, string? finalState = null)
    {
        // Parameter order differs from the record: failedStep comes before finalState here, so
        // positional calls must follow this signature and not the constructor's.
        return new EquipmentActionResult(false, code, message, finalState, failedStep);
    }
}
