using System;
using System.Collections.Generic;

namespace BRAVANIA.Plugin.SDK
{
    /// <summary>
    /// 批次历史记录
    /// </summary>
    public sealed class LotHistoryRecord
    {
        /// <summary>
        /// 批次ID
        /// </summary>
        public required string LotId { get; init; }

        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrderId { get; init; } = string.Empty;

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; init; } = string.Empty;

        /// <summary>
        /// 工艺配方名
        /// </summary>
        public string RecipeName { get; init; } = string.Empty;

        /// <summary>
        /// 计划产量
        /// </summary>
        public int PlannedQuantity { get; init; }

        /// <summary>
        /// 已完成产量
        /// </summary>
        public int CompletedQuantity { get; init; }

        /// <summary>
        /// 不良品数量
        /// </summary>
        public int DefectQuantity { get; init; }

        /// <summary>
        /// 阶段流转记录
        /// </summary>
        public List<LotStageTraceEntry> StageTrace { get; init; } = [];

        /// <summary>
        /// 生产开始时间
        /// </summary>
        public DateTime StartTime { get; init; }

        /// <summary>
        /// 生产结束时间
        /// </summary>
        public DateTime EndTime { get; init; }

        /// <summary>
        /// 工艺参数快照
        /// </summary>
        public Dictionary<string, string> ProcessParameters { get; init; } = [];

        /// <summary>
        /// 记录时间
        /// </summary>
        public DateTime RecordedTime { get; init; } = DateTime.Now;
    }

    /// <summary>
    /// 批次阶段流转记录
    /// </summary>
    public sealed class LotStageTraceEntry
    {
        /// <summary>
        /// 生产阶段
        /// </summary>
        public ProductionStage Stage { get; init; }

        /// <summary>
        /// 进入时间
        /// </summary>
        public DateTime EnteredTime { get; init; }
    }
}
