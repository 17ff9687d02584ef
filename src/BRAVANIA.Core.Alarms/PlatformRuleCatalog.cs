namespace BRAVANIA.Core.Alarms;

/// <summary>
/// 平台规则编号目录。
/// </summary>
public static class PlatformRuleCatalog
{
    /// <summary>操作策略拒绝执行操作命令。</summary>
    public const string OperationDenied = "PLATFORM.OPERATION.DENIED";
}
