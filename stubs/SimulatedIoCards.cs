// Stand-in for the IO cards (a device, not rebuilt here): a simulated hardware table built from a
// MotionConfig (MachineHardwareDef.BuildMotionConfig()). One channel per DI/DO/AI/AO key of each card.
// DO/AO keep the value written; DI/AI values are set by the caller; DI waits complete when the value arrives.
using BRAVANIA.Core.Cfg.Options;
using BRAVANIA.Equipment.Abstractions;
using BRAVANIA.Motion.Abstractions;

namespace BRAVANIA.Stubs;

/// <summary>Simulated IO cards: the hardware table parts resolve their port keys against.</summary>
public sealed class SimulatedIoCards : IHardwareHandleTable
{
    private readonly Dictionary<string, SimulatedDigitalInput> _di = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, SimulatedDigitalOutput> _do = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, SimulatedAnalogInput> _ai = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, SimulatedAnalogOutput> _ao = new(StringComparer.OrdinalIgnoreCase);

    public SimulatedIoCards(MotionConfig config)
    {
        ArgumentNullException.ThrowIfNull(config);
        var entries = new List<EndpointDirectoryEntry>();
        foreach (var card in config.Cards)
        {
            foreach (var channel in card.Di) { _di.Add(channel.Key, new(channel.Name)); entries.Add(new(channel.Key, EndpointKind.Di, channel.Name)); }
            foreach (var channel in card.Do) { _do.Add(channel.Key, new(channel.Name)); entries.Add(new(channel.Key, EndpointKind.Do, channel.Name)); }
            foreach (var channel in card.Ai) { _ai.Add(channel.Key, new()); entries.Add(new(channel.Key, EndpointKind.Ai, channel.Name)); }
            foreach (var channel in card.Ao) { _ao.Add(channel.Key, new(channel.Name)); entries.Add(new(channel.Key, EndpointKind.Ao, channel.Name)); }
        }
        Entries = entries;
    }

    public IReadOnlyList<EndpointDirectoryEntry> Entries { get; }

    public SimulatedDigitalInput Di(string key) => Find(_di, key);
    public SimulatedDigitalOutput Do(string key) => Find(_do, key);
    public SimulatedAnalogInput Ai(string key) => Find(_ai, key);
    public SimulatedAnalogOutput Ao(string key) => Find(_ao, key);

    IDigitalInput IEndpointDirectory.Di(string key) => Di(key);
    IDigitalOutput IEndpointDirectory.Do(string key) => Do(key);
    IAnalogInput IEndpointDirectory.Ai(string key) => Ai(key);
    IAnalogOutput IEndpointDirectory.Ao(string key) => Ao(key);

    private static T Find<T>(Dictionary<string, T> channels, string key) =>
        channels.TryGetValue(key, out var channel)
            ? channel
            : throw new KeyNotFoundException($"No simulated {typeof(T).Name} channel '{key}'.");
}

/// <summary>Simulated digital input; the caller sets <see cref="Value"/>.</summary>
public sealed class SimulatedDigitalInput(string name) : IDigitalInput
{
    private readonly object _gate = new();
    private readonly List<(bool Expected, TaskCompletionSource Arrived)> _waiters = [];
    private bool _value;

    public string Name { get; } = name;

    public bool Value
    {
        get { lock (_gate) return _value; }
        set
        {
            lock (_gate)
            {
                _value = value;
                foreach (var waiter in _waiters.Where(waiter => waiter.Expected == value)) waiter.Arrived.TrySetResult();
            }
        }
    }

    public bool Read() => Value;

    public async Task<bool> WaitAsync(bool expected, int timeoutMs, CancellationToken cancellationToken)
    {
        var waiter = (expected, new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously));
        lock (_gate)
        {
            if (_value == expected) return true;
            _waiters.Add(waiter);
        }
        try
        {
            var first = await Task.WhenAny(waiter.Item2.Task, Task.Delay(timeoutMs, cancellationToken)).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            return first == waiter.Item2.Task;
        }
        finally
        {
            lock (_gate) _waiters.Remove(waiter);
        }
    }
}

/// <summary>Simulated digital output: keeps the value written.</summary>
public sealed class SimulatedDigitalOutput(string name) : IDigitalOutput
{
    private volatile bool _value;

    public string Name { get; } = name;

    public bool Set(bool value)
    {
        _value = value;
        return true;
    }

    public bool Read() => _value;
}

/// <summary>Simulated analog input; the caller sets <see cref="Value"/>.</summary>
public sealed class SimulatedAnalogInput : IAnalogInput
{
    public double Value { get; set; }

    public double Read() => Value;
}

/// <summary>Simulated analog output: keeps the value written.</summary>
public sealed class SimulatedAnalogOutput(string name) : IAnalogOutput
{
    private double _value;

    public string Name { get; } = name;

    /// <summary>
    /// As with the digital output, Set never reports a refused write: it always stores the value
    /// and returns true.
    /// </summary>
    public bool Set(double value)
    {
        _value = value;
        return true;
    }

    public double Read() => _value;
}
