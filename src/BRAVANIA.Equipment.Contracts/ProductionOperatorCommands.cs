using System;
using BRAVANIA.Equipment.Operation;

namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// 生产域与通用设备操作命令之间的小型适配入口。
/// </summary>
public static class ProductionOperatorCommands
{
    /// <summary>
    /// 将生产域操作员命令转换为设备边界可间接编排的通用操作命令。
    /// </summary>
    public static OperationCommand ToOperationCommand(ProductionOperatorCommand command) => command switch
    {
        ProductionOperatorCommand.Start => OperationCommand.StartProduction,
        ProductionOperatorCommand.Pause => OperationCommand.PauseProduction,
        ProductionOperatorCommand.Resume => OperationCommand.ResumeProduction,
        ProductionOperatorCommand.Stop => OperationCommand.StopProduction,
        ProductionOperatorCommand.Reset => OperationCommand.ResetProduction,
        _ => throw new ArgumentOutOfRangeException(nameof(command), command, "不支持的操作员命令。"),
    };
}
