namespace BRAVANIA.Core.Enums;

/// <summary>
/// 数字信号极性。
/// </summary>
public enum SignalPolarity
{
    ActiveHigh,
    DEFAULT
}
