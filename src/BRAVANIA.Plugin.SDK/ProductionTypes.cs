/*
 * Shared production types: the run source, a frozen identity snapshot that pairs it with a list of
 * unit identities, and enums for job start, job status, recipe-dispatch check steps and operator
 * commands.
 */
namespace BRAVANIA.Plugin.SDK;

/// <summary>生产运行来源。</summary>
public enum ProductionRunKind
{
    /// <summary>
    /// Production is the zero member, so a default ProductionRunKind reads as Production.
    /// </summary>
    Production,
    ManualProcess,
    Debug
}

/// <summary>生产身份的冻结快照：运行来源与生产单元身份。</summary>
/// <param name="RunKind">生产运行来源。</param>
public sealed record ProductionIdentitySnapshot(ProductionRunKind RunKind)
{
    /// <summary>生产单元身份。</summary>
    public IReadOnlyList<ProductionUnitIdentity> Units { get; init; } = [];
}

/// <summary>生产单元身份。</summary>
public sealed record ProductionUnitIdentity;

/// <summary>生产阶段。</summary>
public enum ProductionStage
{
}

/// <summary>下位机停止原因。</summary>
public enum SoftwareShutdownReason
{
}

/// <summary>作业启动方式。</summary>
public enum ProdStart
{
    Immediate
}

/// <summary>作业生命周期状态。</summary>
public enum ProdJobStatus
{
    Failed
}

/// <summary>配方下发检查步骤。</summary>
public enum RecipeDispatchStepKind
{
    Dispatch,
    ParameterValidation,
    VersionConsistency,
    MaterialBinding
}

/// <summary>配方下发检查步骤状态；新建步骤为 <see cref="Pending"/>。</summary>
public enum RecipeDispatchStepState
{
    Pending = 0,
    Passed,
    Failed
}

/// <summary>生产域操作员命令。</summary>
public enum ProductionOperatorCommand
{
    Start,
    Pause,
    Resume,
    Stop,
    Reset
}
