namespace BRAVANIA.Equipment.Operation;

/// <summary>机台控制权服务，负责在本地、远程与锁定控制权之间的切换。</summary>
public interface ICtrlAuthorityService
{
    /// <summary>获取当前控制权快照。</summary>
    /// <returns>控制权快照。</returns>
    CtrlAuthoritySnapshot GetSnapshot();

    /// <summary>请求本地控制权。</summary>
    /// <param name="owner">请求控制权的来源标识。</param>
    /// <param name="reason">请求原因。</param>
    /// <param name="cancellationToken">取消令牌。</param>
    /// <returns>切换后的控制权快照。</returns>
    Task<CtrlAuthoritySnapshot> RequestLocalAsync(string owner, string reason, CancellationToken cancellationToken = default);

    /// <summary>请求远程控制权。</summary>
    /// <param name="owner">请求控制权的来源标识。</param>
    /// <param name="reason">请求原因。</param>
    /// <param name="cancellationToken">取消令牌。</param>
    /// <returns>切换后的控制权快照。</returns>
    Task<CtrlAuthoritySnapshot> RequestRemoteAsync(string owner, string reason, CancellationToken cancellationToken = default);

    /// <summary>锁定控制权以拒绝普通控制动作。</summary>
    /// <param name="owner">锁定控制权的来源标识。</param>
    /// <param name="reason">锁定原因。</param>
    /// <param name="cancellationToken">取消令牌。</param>
    /// <returns>切换后的控制权快照。</returns>
    Task<CtrlAuthoritySnapshot> LockAsync(string owner, string reason, CancellationToken cancellationToken = default);

    /// <summary>解除控制权锁定并恢复本地控制权。</summary>
    /// <param name="owner">解除锁定的来源标识。</param>
    /// <param name="reason">解除原因。</param>
    /// <param name="cancellationToken">取消令牌。</param>
    /// <returns>解除后的控制权快照。</returns>
    Task<CtrlAuthoritySnapshot> UnlockAsync(string owner, string reason, CancellationToken cancellationToken = default);
}
