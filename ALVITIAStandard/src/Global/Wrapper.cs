using System.Reflection;
using System.Threading;
using ALVITIA.Standard;

/// <summary>
/// The service container of one app instance: it registers the services of assemblies
/// (<see cref="Services"/>), hands out one shared instance of each per wrapper
/// (<see cref="Get{T}"/>) and leaves out services of excluded scopes.
/// </summary>
public sealed class Wrapper
{
    private static int _last_id;

    private readonly object _log_lock = new object();
    private List<WrapperLogMessage> _log_messages = new List<WrapperLogMessage>();

    public Wrapper()
    {
        Id = Interlocked.Increment(ref _last_id);
        Services = new ServiceRegistry(this);
        AuthenticationDetails = new AuthenticationDetails(this);
        Wrappers.Add(this);
    }

    /// <summary>
    /// Number of this wrapper, unique in the process.
    /// </summary>
    public WrapperIdentifier Id { get; }

    public ServiceRegistry Services { get; }

    /// <summary>
    /// Who is logged in on this wrapper.
    /// </summary>
    public AuthenticationDetails AuthenticationDetails { get; }

    /// <summary>
    /// The graphics hardware the renderer found (empty until it reports).
    /// </summary>
    public HardwareGraphicsInfo HardwareGraphicsDetails { get; } = new HardwareGraphicsInfo();

    /// <summary>
    /// True until <see cref="Shutdown"/>; background loops of this wrapper run while it holds.
    /// </summary>
    public bool IsAlive { get; private set; } = true;

    /// <summary>
    /// Called after the wrapper logged a message about itself; <see cref="DumpLogMessages"/> takes
    /// the pending ones.
    /// </summary>
    public Action LogMessageReceived { get; set; }

    /// <summary>
    /// Services of that scope (("Platform", "Android"): those in a namespace ALVITIA.PlatformAndroid)
    /// are not registered on this wrapper.
    /// </summary>
    public void ExcludeServiceScope(string scope, string value)
    {
        Services.ExcludeScope(scope, value);
        AddLogMessage(WrapperLogLevel.Debug, $"Excluded service scope {scope} = {value}");
    }

    /// <summary>
    /// The one instance of the service registered for <typeparamref name="T"/> on this wrapper.
    /// </summary>
    public T Get<T>()
    {
        return (T)Services.Get(typeof(T));
    }

    /// <summary>
    /// The service registered for <typeparamref name="T"/>, or null when nothing serves it.
    /// </summary>
    public T TryGet<T>() where T : class
    {
        return (T)Services.Get(typeof(T), canFail: false);
    }

    /// <summary>
    /// One instance of every registered service class whose type passes the filter.
    /// </summary>
    public IEnumerable<object> GetMultiple(Func<Type, bool> filter)
    {
        return Services.GetMultiple(filter);
    }

    public IReadOnlyList<Assembly> GetRegisteredAssemblies()
    {
        return Services.Assemblies;
    }

    public int GetRegisteredAssembliesCount()
    {
        return Services.Assemblies.Count;
    }

    /// <summary>
    /// The main thread access of this wrapper.
    /// </summary>
    public ALVITIA.Standard.MainThread MainThread()
    {
        return ALVITIA.Standard.MainThread.Of(this);
    }

    /// <summary>
    /// Takes the messages logged since the last call.
    /// </summary>
    public IReadOnlyList<WrapperLogMessage> DumpLogMessages()
    {
        lock (_log_lock)
        {
            var messages = _log_messages;
            _log_messages = new List<WrapperLogMessage>();
            return messages;
        }
    }

    internal void AddLogMessage(WrapperLogLevel level, string text)
    {
        lock (_log_lock)
            _log_messages.Add(new WrapperLogMessage(level, text));
        LogMessageReceived?.Invoke();
    }

    /// <summary>
    /// Ends the wrapper's life: <see cref="IsAlive"/> becomes false.
    /// </summary>
    public void Shutdown()
    {
        IsAlive = false;
    }
}
