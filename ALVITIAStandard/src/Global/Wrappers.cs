using System.Threading;

/// <summary>
/// The wrappers of the process.
/// </summary>
public static class Wrappers
{
    private static readonly object _lock = new object();
    private static readonly List<WeakReference<Wrapper>> _instances = new List<WeakReference<Wrapper>>();

    /// <summary>
    /// The wrapper created last, for code that has no wrapper at hand.
    /// </summary>
    public static Wrapper LatestInstance { get; private set; }

    /// <summary>
    /// The wrappers that are alive, oldest first.
    /// </summary>
    public static IReadOnlyList<Wrapper> Instances
    {
        get
        {
            lock (_lock)
                return _instances.Select(w => w.TryGetTarget(out var wrapper) ? wrapper : null).Where(w => w != null && w.IsAlive).ToList();
        }
    }

    internal static void Add(Wrapper wrapper)
    {
        lock (_lock)
        {
            _instances.RemoveAll(w => !w.TryGetTarget(out _));
            _instances.Add(new WeakReference<Wrapper>(wrapper));
            LatestInstance = wrapper;
        }
    }
}
