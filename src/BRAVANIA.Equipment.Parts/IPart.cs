/*
 * Declares the part contract, plus enums for initialization progress, variable types and
 * binding-check severity.
 */
namespace BRAVANIA.Equipment.Parts;

/// <summary>
/// 设备树部件。
/// </summary>
public interface IPart
{
    /// <summary>确保部件（及其子部件、引用部件）已完成初始化；失败时抛出。</summary>
    void EnsureInitialized();
}

/// <summary>部件初始化状态。</summary>
public enum PartInitializationState
{
    /// <summary>
    /// NotInitialized is zero, so it is the default state.
    /// </summary>
    NotInitialized = 0,
    Initializing,
    Ready,
    Failed
}

/// <summary>部件变量类型。</summary>
public enum PartVariableType
{
    String
}

/// <summary>绑定检查条目严重度。</summary>
public enum BindingValidationSeverity
{
    Error,
    Warning
}
