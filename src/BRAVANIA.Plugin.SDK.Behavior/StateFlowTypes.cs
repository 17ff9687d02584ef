namespace BRAVANIA.Plugin.SDK.Behavior;

/// <summary>状态流程绑定通道：<see cref="Flow"/> 需要 FlowId，<see cref="Code"/> 需要 CodeHandlerKey。</summary>
public enum StateFlowChannel
{
    Flow,
    Code
}

/// <summary>状态流程绑定来源。</summary>
public enum StateFlowBindingSource
{
    ProjectOverride
}

/// <summary>配置快照领域。</summary>
public enum ConfigurationSnapshotDomain
{
}

/// <summary>状态流程运行状态。</summary>
public enum StateFlowRunStatus
{
}
