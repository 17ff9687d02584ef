namespace BRAVANIA.Equipment.Cfg;

/// <summary>机台硬件资源类型。</summary>
public enum HardwareResourceKind
{
    /// <summary>运动轴。</summary>
    Axis = 0,

    /// <summary>数字输入。</summary>
    Di = 1,

    /// <summary>数字输出。</summary>
    Do = 2,

    /// <summary>模拟输入。</summary>
    Ai = 3,

    /// <summary>模拟输出。</summary>
    Ao = 4,

    /// <summary>TCP 连接。</summary>
    Tcp = 5,
}
