/*
 * Carries a denial's reason code and resource path alongside the message; ToRejected turns it into
 * a Rejected command result, so callers such as PartOperations.Run keep the code instead of
 * reporting a fault.
 */
using BRAVANIA.Equipment.Capabilities;

namespace BRAVANIA.Equipment.Operation;

/// <summary>设备操作边界之外的命令被拒。承载经营契约拒绝的原因码（确有需要时方由部件边界转换为拒绝结果）。</summary>
public sealed class EquipmentOperationDeniedException : InvalidOperationException
{
    public EquipmentOperationDeniedException(string code, string message, string resource)
        : base(message)
    {
        Code = code;
        Resource = resource;
    }

    public string Code { get; }
    public string Resource { get; }

    /// <summary>转换为 Rejected 结果——原因码保留，不折叠为故障状态。</summary>
    public EqpCommandResult ToRejected() => EqpCommandResult.Rejected(Resource, Code, Message);
}
