namespace BRAVANIA.Core;

/// <summary>
/// 平台规则异常基类：携带触发的平台规则编号。
/// </summary>
public class BravaniaException : Exception
{
    /// <summary>
    /// 初始化平台规则异常。
    /// </summary>
    /// <param name="ruleId">平台规则编号。</param>
    /// <param name="message">异常说明。</param>
    public BravaniaException(string ruleId, string message)
        : base(message)
    {
        RuleId = ruleId;
    }

    /// <summary>获取平台规则编号。</summary>
    public string RuleId { get; }
}
