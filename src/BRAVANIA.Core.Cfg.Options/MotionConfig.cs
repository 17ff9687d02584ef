/*
 * Configuration records for motion cards. Each card lists its axes and its digital and analog
 * channels by key and name, and digital channels also carry a signal polarity. Every list starts
 * empty and every string starts as an empty string rather than null, so a new object can be
 * enumerated without null checks. The count properties and the channel lists are separate values,
 * and nothing in these types ties one to the other.
 */
using BRAVANIA.Core.Enums;

namespace BRAVANIA.Core.Cfg.Options;

/// <summary>
/// 运动控制配置：板卡列表。
/// </summary>
public sealed class MotionConfig
{
    public List<MotionCardOptions> Cards { get; set; } = [];
}

/// <summary>
/// 单块运动控制板卡：轴与 DI/DO/AI/AO 通道。
/// </summary>
public sealed class MotionCardOptions
{
    public string Key { get; set; } = string.Empty;
    public string CardType { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public int CardId { get; set; }
    public int AxisCount { get; set; }
    public int DiCount { get; set; }
    public int DoCount { get; set; }
    public int AdCount { get; set; }
    public int DaCount { get; set; }
    public List<MotionAxisOptions> Axis { get; set; } = [];
    public List<MotionIoChannelOptions> Di { get; set; } = [];
    public List<MotionIoChannelOptions> Do { get; set; } = [];
    public List<MotionAnalogChannelOptions> Ai { get; set; } = [];
    public List<MotionAnalogChannelOptions> Ao { get; set; } = [];
}

/// <summary>
/// 运动轴配置。
/// </summary>
public sealed class MotionAxisOptions
{
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public bool IsEnabled { get; set; }
    public double PulsePerMm { get; set; }
    public int HomeMode { get; set; }
    public int HomeDirection { get; set; }
}

/// <summary>
/// 数字量 IO 通道配置。
/// </summary>
public sealed class MotionIoChannelOptions
{
    /// <summary>
    /// SimulatedIoCards indexes its channels by this Key, compared case-insensitively. Two channels
    /// with the same key of the same kind, even on different cards, make its constructor throw
    /// because Dictionary.Add rejects duplicates.
    /// </summary>
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to ActiveHigh, the enum's zero member, when not set.
    /// </summary>
    public SignalPolarity Polarity { get; set; }
}

/// <summary>
/// 模拟量通道配置。
/// </summary>
public sealed class MotionAnalogChannelOptions
{
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
}
