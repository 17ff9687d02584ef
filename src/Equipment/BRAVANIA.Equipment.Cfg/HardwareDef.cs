/*
 * Builds a machine's default electrical layout from the axis, DI/DO, AI/AO and TCP lists that a
 * subclass overrides. BuildMotionConfig turns these lists into a motion config with a single card.
 * Its axis and channel lists are dense: each position equals the axis index or channel number, and
 * undeclared gaps get placeholder entries. BuildDefaultCfg flattens the same lists into a
 * case-insensitive key/value dictionary. Both builders read the virtual properties independently
 * and keep no shared state, so they can be called in any order.
 */
namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>
/// 机器默认电控布局抽象 — 为每台机器声明实体板卡+轴+DI/DO+AI/AO+TCP,
/// 并由 <see cref="BuildMotionConfig"/> 合成默认 <see cref="BRAVANIA.Core.Cfg.Options.MotionConfig"/>。
/// </summary>
public abstract class MachineHardwareDef
{
    /// <summary>绑定机种 <c>MachineId</c>。</summary>
    public abstract string MachineId { get; }

    /// <summary>实体板卡的驱动类型; 默认 <c>"TcpSimulate"</c>。</summary>
    public virtual string CardType => "TcpSimulate";

    /// <summary>默认板卡的稳定权威 key(<c>Hardware:&lt;CardId&gt;</c>)。</summary>
    public virtual string CardKey => BRAVANIA.Core.Hardware.HardwareResourceKeys.Card(CardId);

    /// <summary>板卡展示名(用于诊断 UI)。</summary>
    public virtual string CardDisplayName => $"{MachineId} Card {CardId}";

    /// <summary>板卡索引(与 <see cref="BRAVANIA.Core.Cfg.Options.MotionCardOptions.CardId"/> 对齐; 默认 0)。</summary>
    public virtual int CardId => 0;

    /// <summary>轴定义; <see cref="AxisDef.Index"/> 决定轴在板卡中的位置。</summary>
    public virtual IReadOnlyList<AxisDef> Axes => Array.Empty<AxisDef>();

    /// <summary>数字输入命名位点; <see cref="DiDef.Channel"/> 为通道号。</summary>
    public virtual IReadOnlyList<DiDef> Di => Array.Empty<DiDef>();

    /// <summary>数字输出命名位点; <see cref="DoDef.Channel"/> 为通道号。</summary>
    public virtual IReadOnlyList<DoDef> Do => Array.Empty<DoDef>();

    /// <summary>模拟输入命名位点 — 默认为空。</summary>
    public virtual IReadOnlyList<AiDef> Ai => Array.Empty<AiDef>();

    /// <summary>模拟输出命名位点 — 默认为空。</summary>
    public virtual IReadOnlyList<AoDef> Ao => Array.Empty<AoDef>();

    /// <summary>TCP 端点 — 默认为空。</summary>
    public virtual IReadOnlyList<TcpDef> Tcps => Array.Empty<TcpDef>();

    /// <summary>由本定义合成 <see cref="BRAVANIA.Core.Cfg.Options.MotionConfig"/> 默认值(单一 <see cref="BRAVANIA.Core.Cfg.Options.MotionCardOptions"/> —
    /// CardId/Axes/DI/DO/AI/AO)。</summary>
    public virtual BRAVANIA.Core.Cfg.Options.MotionConfig BuildMotionConfig()
    {
        // The card Key is computed from CardId here rather than read from CardKey, so overriding
        // CardKey alone does not change this value.
        var card = new BRAVANIA.Core.Cfg.Options.MotionCardOptions
        {
            Key = BRAVANIA.Core.Hardware.HardwareResourceKeys.Card(CardId),
            CardType = CardType,
            Name = CardDisplayName,
            CardId = CardId,
        };

        // 1) 轴: 依据最大 Index 定 AxisCount, 已声明轴覆盖名称/脉冲比/原点参数.
        card.AxisCount = Axes.Count == 0 ? 0 : Axes.Max(a => a.Index) + 1;
        // AxisCount is the highest declared Index plus one, so gaps are filled. For example, axes
        // at Index 0 and 3 give AxisCount 4, and slots 1 and 2 stay as enabled placeholders named
        // Axis1 and Axis2.
        for (var i = 0; i < card.AxisCount; i++)
        {
            card.Axis.Add(new BRAVANIA.Core.Cfg.Options.MotionAxisOptions
            {
                Key = BRAVANIA.Core.Hardware.HardwareResourceKeys.Axis(CardId, i),
                Name = $"Axis{i}", IsEnabled = true,
            });
        }
        // Declared axes overwrite the placeholder at their Index. This only works because the loop
        // above has already created every slot up to the highest Index. If two axes share an
        // Index, the later one wins.
        foreach (var a in Axes)
        {
            var o = card.Axis[a.Index];
            o.Name = a.Name;
            o.IsEnabled = true;
            o.PulsePerMm = a.PulsePerMm;
            if (a.HomeMode >= 0) o.HomeMode = a.HomeMode;           // 负值表示未声明, 保留默认
            if (a.HomeDirection >= 0) o.HomeDirection = a.HomeDirection;
        }

        // 2) DI/DO/AI/AO: 按最大通道号填充占位通道, 已声明通道覆盖名称/极性.
        card.DiCount = MaxChannelOf(Di.Select(d => d.Channel));
        // Each count comes from MaxChannelOf and is then used to pad the list. For example, DI
        // channels {2, 5} give DiCount 6, with channels 0, 1, 3 and 4 left as unnamed
        // DEFAULT-polarity placeholders.
        FillDigital(card.Di, card.DiCount, CardId, Di.Select(d => (d.Channel, d.Name, d.Polarity)), "DI");
        card.DoCount = MaxChannelOf(Do.Select(d => d.Channel));
        FillDigital(card.Do, card.DoCount, CardId, Do.Select(d => (d.Channel, d.Name, d.Polarity)), "DO");
        card.AdCount = MaxChannelOf(Ai.Select(a => a.Channel));
        FillAnalog(card.Ai, card.AdCount, CardId, Ai.Select(a => (a.Channel, a.Name)), "AI");
        card.DaCount = MaxChannelOf(Ao.Select(a => a.Channel));
        FillAnalog(card.Ao, card.DaCount, CardId, Ao.Select(a => (a.Channel, a.Name)), "AO");

        // The returned config holds exactly one card. TCP definitions are not included in it.
        return new BRAVANIA.Core.Cfg.Options.MotionConfig { Cards = new() { card } };
    }

    /// <summary>扁平化的 cfg 默认字典 — 汇总 IO / 轴 / TCP。
    ///
    /// <para>键模式:
    /// `IO:DI:Key → channel`, `IO:DO:Key → channel`,
    /// `IO:AI:Key → channel`, `IO:AO:Key → channel`,
    /// `Axis:&lt;AxisKey&gt;:Index|Name|PulsePerMm|Lead|MicroStep|HomeMode|HomeDirection → 对应值`,
    /// `Comm:TCP:Key → address`.
    /// </para>
    /// </summary>
    public IReadOnlyDictionary<string, object?> BuildDefaultCfg()
    {
        // Because the comparer ignores case, keys that differ only in case collapse into one
        // entry. The indexer assignment lets a later duplicate silently replace an earlier one
        // instead of throwing.
        var dict = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
        foreach (var d in Di) dict[$"IO:DI:{d.Key}"] = d.Channel;
        foreach (var d in Do) dict[$"IO:DO:{d.Key}"] = d.Channel;
        foreach (var a in Ai) dict[$"IO:AI:{a.Key}"] = a.Channel;
        foreach (var a in Ao) dict[$"IO:AO:{a.Key}"] = a.Channel;
        foreach (var axis in Axes)
        {
            // Index, Name and PulsePerMm are always written. The optional fields below are omitted
            // when not declared, so an absent key means "not declared" rather than zero.
            dict[$"Axis:{axis.Key}:Index"] = axis.Index; dict[$"Axis:{axis.Key}:Name"] = axis.Name; dict[$"Axis:{axis.Key}:PulsePerMm"] = axis.PulsePerMm;
            if (axis.LeadMm > 0) dict[$"Axis:{axis.Key}:Lead"] = axis.LeadMm;
            if (axis.MicroStep > 0) dict[$"Axis:{axis.Key}:MicroStep"] = axis.MicroStep;
            if (axis.HomeMode >= 0) dict[$"Axis:{axis.Key}:HomeMode"] = axis.HomeMode;
            if (axis.HomeDirection >= 0) dict[$"Axis:{axis.Key}:HomeDirection"] = axis.HomeDirection;
        }
        // TCP addresses appear only in this dictionary.
        foreach (var t in Tcps) dict[$"Comm:TCP:{t.Key}"] = t.Address;
        return dict;
    }

    /// <summary>为本机器派生一份默认 <see cref="BRAVANIA.Equipment.Cfg.HardwareBindingOptions"/>;
    /// 基类返回空实例。</summary>
    public virtual BRAVANIA.Equipment.Cfg.HardwareBindingOptions BuildHardwareBindingOptions() =>
        new();

    /// <summary>
    /// DefaultIfEmpty(-1) makes an empty list yield 0 rather than throw. Otherwise the result is
    /// the highest channel plus one, for example {0, 7} gives 8.
    /// </summary>
    private static int MaxChannelOf(IEnumerable<int> channels) =>
        channels.DefaultIfEmpty(-1).Max() + 1;

    private static void FillDigital(
        IList<BRAVANIA.Core.Cfg.Options.MotionIoChannelOptions> target,
        int count,
        int cardId,
        IEnumerable<(int Ch, string Name, BRAVANIA.Core.Enums.SignalPolarity Polarity)> items,
        string tag)
    {
        // Placeholders are appended for channels 0 to count-1 first, so the indexer writes below
        // have an existing slot at each declared channel.
        for (var i = 0; i < count; i++)
        {
            var fallbackKey = BRAVANIA.Core.Hardware.HardwareResourceKeys.Io(tag, cardId, i);
            target.Add(new BRAVANIA.Core.Cfg.Options.MotionIoChannelOptions
            {
                Key = fallbackKey, Name = $"{tag}{i}", Description = string.Empty,
                Polarity = BRAVANIA.Core.Enums.SignalPolarity.DEFAULT });
        }
        // A declared channel replaces its placeholder entirely, taking the resource key, a name, a
        // Description such as "key (DI3)", and the declared polarity. If a channel appears twice,
        // the last entry wins.
        foreach (var (ch, name, pol) in items)
        {
            var key = BRAVANIA.Core.Hardware.HardwareResourceKeys.Io(tag, cardId, ch);
            target[ch] = new BRAVANIA.Core.Cfg.Options.MotionIoChannelOptions
            {
                Key = key, Name = name, Description = $"{key} ({tag}{ch})",
                Polarity = pol,
            };
        }
    }

    /// <summary>
    /// Same placeholder-then-overwrite pass as FillDigital, for analog channels, which carry no
    /// polarity.
    /// </summary>
    private static void FillAnalog(
        IList<BRAVANIA.Core.Cfg.Options.MotionAnalogChannelOptions> target,
        int count,
        int cardId,
        IEnumerable<(int Ch, string Name)> items,
        string tag)
    {
        for (var i = 0; i < count; i++)
        {
            var fallbackKey = BRAVANIA.Core.Hardware.HardwareResourceKeys.Io(tag, cardId, i);
            target.Add(new BRAVANIA.Core.Cfg.Options.MotionAnalogChannelOptions
            { Key = fallbackKey, Name = $"{tag}{i}", Description = string.Empty });
        }
        foreach (var (ch, name) in items)
        {
            var key = BRAVANIA.Core.Hardware.HardwareResourceKeys.Io(tag, cardId, ch);
            target[ch] = new BRAVANIA.Core.Cfg.Options.MotionAnalogChannelOptions
            { Key = key, Name = name, Description = $"{key} ({tag}{ch})" };
        }
    }
}
