/*
 * Declares attributes that mark properties as hardware channels (DI, DO, AI, AO), motor axes, TCP
 * ports, tuning values, child device subtrees and parts. It also declares records that carry
 * channel, axis and TCP port definitions under a Key instead of CardId and Slot. Constructor
 * arguments give each attribute's required, read-only identity. Named properties are optional
 * settings with defaults. The channel, axis and TCP attributes set AllowMultiple to true, so one
 * property can carry several of them. Pt, Module and Part allow only one per property, and
 * Inherited is false for every attribute.
 */
using BRAVANIA.Core.Enums;

namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>표준 DI 채널을 선언합니다.</summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
public sealed class DiAttribute(int channel, string name) : Attribute
{
    /// <summary>
    /// Channel and Name come from the positional constructor arguments and cannot change; the other
    /// members are set through named arguments in the usage, e.g. [Di(3, "Sensor", CardId = 1)].
    /// </summary>
    public int Channel { get; } = channel;
    public string Name { get; } = name;
    /// <summary>
    /// When a usage omits Polarity it stays ActiveHigh, the same default DiDef and DoDef use.
    /// </summary>
    public SignalPolarity Polarity { get; set; } = SignalPolarity.ActiveHigh;
    /// <summary>
    /// CardId stays 0 and Slot stays null unless the usage names them.
    /// </summary>
    public int CardId { get; set; }
    public string? Slot { get; set; }
}

/// <summary>표준 DO 채널을 선언합니다.</summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
public sealed class DoAttribute(int channel, string name) : Attribute
{
    public int Channel { get; } = channel;
    public string Name { get; } = name;
    public SignalPolarity Polarity { get; set; } = SignalPolarity.ActiveHigh;
    public int CardId { get; set; }
    public string? Slot { get; set; }
}

/// <summary>표준 AI 채널을 선언합니다.</summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
public sealed class AiAttribute(int channel, string name) : Attribute
{
    public int Channel { get; } = channel;
    public string Name { get; } = name;
    public int CardId { get; set; }
    public string? Slot { get; set; }
}

/// <summary>표준 AO 채널을 선언합니다.</summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
public sealed class AoAttribute(int channel, string name) : Attribute
{
    public int Channel { get; } = channel;
    public string Name { get; } = name;
    public int CardId { get; set; }
    public string? Slot { get; set; }
}

/// <summary>Motor 축을 선언합니다.</summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
public sealed class AxisAttribute(int index, string name) : Attribute
{
    public int Index { get; } = index;
    public string Name { get; } = name;
    public int CardId { get; set; }
    /// <summary>
    /// PulsePerMm, LeadMm and MicroStep stay 0 when not named, which matches AxisDef's defaults for
    /// LeadMm and MicroStep; AxisDef, however, requires PulsePerMm.
    /// </summary>
    public double PulsePerMm { get; set; }
    public double LeadMm { get; set; }
    public int MicroStep { get; set; }
    /// <summary>홈(Home) 잡기 모드. -1 = 드라이버/디바이스 기본값 사용.</summary>
    public int HomeMode { get; set; } = -1;
    /// <summary>홈 방향. 0 = 정방향, 1 = 역방향, -1 = 기본값.</summary>
    public int HomeDirection { get; set; } = -1;
    public string? Slot { get; set; }
}

/// <summary>TCP 포트를 선언합니다.</summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
public sealed class TcpAttribute(int slot, string address, string name) : Attribute
{
    /// <summary>
    /// Here Slot is the required int constructor argument, while the optional string slot found on
    /// the other attributes is named SlotName instead.
    /// </summary>
    public int Slot { get; } = slot;
    public string Address { get; } = address;
    public string Name { get; } = name;
    public string? SlotName { get; set; }
}

/// <summary>Device.Param.{key} 자동 생성 튜닝값을 선언합니다.</summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class PtAttribute(string key, string name) : Attribute
{
    public string Key { get; } = key;
    public string Name { get; } = name;
    public int CardId { get; set; }
    /// <summary>
    /// AxisNo starts at -1 when not named, unlike CardId and Order, which start at 0.
    /// </summary>
    public int AxisNo { get; set; } = -1;
    public int Order { get; set; }
    /// <summary>
    /// The NaN default never compares equal to anything, itself included, so telling an unset
    /// target apart requires double.IsNaN rather than ==.
    /// </summary>
    public double DefaultTarget { get; set; } = double.NaN;
    /// <summary>
    /// Speed defaults to 100, and acceleration and deceleration to 20 each, unless the usage
    /// overrides them.
    /// </summary>
    public double DefaultSpeed { get; set; } = 100;
    public double DefaultAcceleration { get; set; } = 20;
    public double DefaultDeceleration { get; set; } = 20;
    public bool DefaultEnabled { get; set; } = true;
    public string Description { get; set; } = string.Empty;
}

/// <summary>하위 Device 서브트리를 선언합니다.</summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class ModuleAttribute(string key, string name) : Attribute
{
    /// <summary>
    /// With AllowMultiple false, a property can declare at most one module subtree.
    /// </summary>
    public string Key { get; } = key;
    public string Name { get; } = name;
}

/// <summary>상위 Device/Part Graph에 연결되는 Part를 선언합니다.</summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class PartAttribute(string id, string type, string displayName) : Attribute
{
    public string Id { get; } = id;
    public string Type { get; } = type;
    public string DisplayName { get; } = displayName;
    /// <summary>
    /// Only Id, Type and DisplayName are required; Parent and Param stay null unless the usage
    /// names them.
    /// </summary>
    public string? Parent { get; set; }
    public string? Param { get; set; }
}

/// <summary>표준 DI 채널 정의입니다.</summary>
/// <param name="Channel">SDK 표준 채널 번호입니다.</param>
/// <param name="Key">장치 내부에서 사용하는 신호 키입니다.</param>
/// <param name="Name">표시 이름입니다.</param>
/// <param name="Polarity">신호 극성입니다.</param>
public sealed record DiDef(int Channel, string Key, string Name, SignalPolarity Polarity = SignalPolarity.ActiveHigh);

/// <summary>표준 DO 채널 정의입니다.</summary>
public sealed record DoDef(int Channel, string Key, string Name, SignalPolarity Polarity = SignalPolarity.ActiveHigh);

/// <summary>표준 AI 채널 정의입니다.</summary>
public sealed record AiDef(int Channel, string Key, string Name);

/// <summary>표준 AO 채널 정의입니다.</summary>
public sealed record AoDef(int Channel, string Key, string Name);

/// <summary>Motor 축 정의입니다.</summary>
public sealed record AxisDef(int Index, string Key, string Name, double PulsePerMm, double LeadMm = 0, int MicroStep = 0, int HomeMode = -1, int HomeDirection = -1);

/// <summary>TCP 포트 정의입니다.</summary>
public sealed record TcpDef(string Key, string Address, string Name);
