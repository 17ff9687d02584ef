namespace BRAVANIA.Core.Cfg;

/// <summary>
/// 声明配置类在 AppConfig 中的节点路径。
/// </summary>
/// <param name="path">AppConfig 节点路径。</param>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class CfgPathAttribute(string path) : Attribute
{
    /// <summary>AppConfig 节点路径。</summary>
    public string Path { get; } = path;
}
