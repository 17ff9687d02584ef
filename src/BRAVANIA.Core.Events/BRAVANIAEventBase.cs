namespace BRAVANIA.Core.Events;

/// <summary>
/// 平台事件基类。
/// </summary>
public abstract class BRAVANIAEventBase;
