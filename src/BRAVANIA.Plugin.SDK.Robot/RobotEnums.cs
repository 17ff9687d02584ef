/*
 * Robot execution modes and teach transaction states, each with one value.
 */
namespace BRAVANIA.Plugin.SDK.Robot;

/// <summary>机器人执行模式。</summary>
public enum RobotExecutionMode
{
    Webots
}

/// <summary>机器人示教事务状态。</summary>
public enum RobotTeachState
{
    Succeeded
}
