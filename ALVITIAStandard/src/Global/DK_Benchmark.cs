using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using ALVITIA.Logging;

/// <summary>
/// A small timing recorder: named measurements (Start/Stop, Block, StartMethod/StopMethod) add up
/// their count and total time while <see cref="IsEnabled"/> is on; <see cref="SendLog"/> writes the
/// totals to the benchmark log and starts over.
/// </summary>
public static class DK_Benchmark
{
    private sealed class Entry
    {
        public long Count;
        public long Ticks;
    }

    private static readonly ConcurrentDictionary<string, Entry> _totals = new ConcurrentDictionary<string, Entry>();
    private static readonly ConcurrentDictionary<(int thread, string name), long> _running = new ConcurrentDictionary<(int, string), long>();

    public static bool IsEnabled { get; set; }

    public static void Start(string name)
    {
        if (IsEnabled)
            _running[(Environment.CurrentManagedThreadId, name)] = Stopwatch.GetTimestamp();
    }

    /// <summary>
    /// Ends the measurement the same thread started under the name; without one it does nothing.
    /// </summary>
    public static void Stop(string name)
    {
        if (!_running.TryRemove((Environment.CurrentManagedThreadId, name), out var started))
            return;
        var entry = _totals.GetOrAdd(name, _ => new Entry());
        Interlocked.Increment(ref entry.Count);
        Interlocked.Add(ref entry.Ticks, Stopwatch.GetTimestamp() - started);
    }

    /// <summary>
    /// Measures until the result is disposed (a using block).
    /// </summary>
    public static IDisposable Block(string name)
    {
        Start(name);
        return new Stopper(name);
    }

    public static void StartMethod(object instance = null, [CallerMemberName] string method = null, [CallerFilePath] string file = null)
        => Start(_methodName(instance, method, file));

    public static void StopMethod(object instance = null, [CallerMemberName] string method = null, [CallerFilePath] string file = null)
        => Stop(_methodName(instance, method, file));

    private static string _methodName(object instance, string method, string file)
    {
        var owner = instance?.GetType().Name ?? System.IO.Path.GetFileNameWithoutExtension(file?.Replace('\\', '/') ?? string.Empty);
        return string.IsNullOrEmpty(owner) ? method : owner + "." + method;
    }

    /// <summary>
    /// Writes the totals (count, total and average milliseconds, slowest first) to the log and
    /// clears them; nothing when nothing was measured.
    /// </summary>
    public static void SendLog(string title = null)
    {
        var entries = _totals.ToArray();
        _totals.Clear();
        if (entries.Length == 0)
            return;
        var text = new StringBuilder("Benchmark" + (title == null ? string.Empty : ": " + title));
        foreach (var pair in entries.OrderByDescending(p => p.Value.Ticks))
        {
            var ms = pair.Value.Ticks * 1000.0 / Stopwatch.Frequency;
            text.Append($"\n  {pair.Key}: {pair.Value.Count}x, {ms:0.0} ms, {ms / pair.Value.Count:0.00} ms each");
        }
        Log.Benchmark(text.ToString());
    }

    private sealed class Stopper : IDisposable
    {
        private string _name;

        public Stopper(string name) => _name = name;

        public void Dispose()
        {
            if (_name != null)
                Stop(_name);
            _name = null;
        }
    }
}
