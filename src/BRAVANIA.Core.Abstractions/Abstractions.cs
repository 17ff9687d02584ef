namespace BRAVANIA.Core.Abstractions;

/// <summary>
/// 平台通信服务；部件经所属设备树取得。
/// </summary>
public interface ICommService;

/// <summary>
/// 发起操作的用户信息。
/// </summary>
public sealed class UserInfo;
