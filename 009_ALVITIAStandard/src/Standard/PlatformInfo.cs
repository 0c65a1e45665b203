namespace ALVITIA.Standard
{
    public enum RuntimeFramework
    {
        Unknown,
        Mono,
        DotNet,
        DotNetFramework,
        Wasm,
    }

    /// <summary>
    /// The app's names and build comment (the edition's <c>BuildConfig</c> on the app).
    /// </summary>
    public interface IApplicationInfo
    {
        string AppTitleLong { get; }
        string AppTitleShort { get; }
        string AppNameShort { get; }
        string BuildComment { get; }
    }

    public sealed class OperatingSystemInfo
    {
        public OperatingSystemInfo(global::OperatingSystem type, string name, string version, bool is_subsystem)
        {
            Type = type;
            Name = name ?? string.Empty;
            Version = version ?? string.Empty;
            IsSubsystem = is_subsystem;
        }

        public global::OperatingSystem Type { get; }
        public string Name { get; }
        public string Version { get; }

        /// <summary>
        /// True when the OS runs inside another one (e.g. Linux under Windows).
        /// </summary>
        public bool IsSubsystem { get; }
    }

    public sealed class RuntimeFrameworkInfo
    {
        public RuntimeFrameworkInfo(RuntimeFramework type, string name, string version, bool is_aot)
        {
            Type = type;
            Name = name ?? string.Empty;
            Version = version ?? string.Empty;
            IsAOT = is_aot;
        }

        public RuntimeFramework Type { get; }
        public string Name { get; }
        public string Version { get; }
        public bool IsAOT { get; }
    }

    public sealed class UserInterfaceInfo
    {
        public UserInterfaceInfo(UserInterface type)
        {
            Type = type;
        }

        public UserInterface Type { get; }
    }

    /// <summary>
    /// The device: maker, model, machine name (asked for when first read) and processor ABI.
    /// </summary>
    public sealed class HardwareInfo
    {
        private readonly Lazy<string> _machine_name;

        public HardwareInfo(string manufacturer, string model_code, string model_name, Func<string> machine_name, string abi_full, string abi_short)
        {
            Manufacturer = manufacturer ?? string.Empty;
            ModelCode = model_code ?? string.Empty;
            ModelName = model_name ?? string.Empty;
            _machine_name = new Lazy<string>(() => machine_name?.Invoke() ?? Environment.MachineName);
            AbiFull = abi_full ?? string.Empty;
            AbiShort = abi_short ?? string.Empty;
        }

        public string Manufacturer { get; }
        public string ModelCode { get; }
        public string ModelName { get; }
        public string MachineName => _machine_name.Value;
        public string AbiFull { get; }
        public string AbiShort { get; }
    }

    public sealed class ProcessInfo
    {
        private readonly Func<int> _process_id;
        private readonly Func<int> _thread_id;
        private readonly Func<int> _user_id;

        public ProcessInfo(Func<int> process_id, Func<int> thread_id, Func<int> user_id)
        {
            _process_id = process_id;
            _thread_id = thread_id;
            _user_id = user_id;
        }

        public int ProcessId => _process_id?.Invoke() ?? Environment.ProcessId;
        public int ThreadId => _thread_id?.Invoke() ?? Environment.CurrentManagedThreadId;
        public int UserId => _user_id?.Invoke() ?? 0;
    }

    /// <summary>
    /// The graphics hardware a wrapper's renderer found.
    /// </summary>
    public sealed class HardwareGraphicsInfo
    {
        public string HardwareGraphicsVersion { get; set; } = string.Empty;
        public string HardwareGraphicsVendor { get; set; } = string.Empty;
        public string HardwareGraphicsRenderer { get; set; } = string.Empty;
        public int HardwareGraphicsTextureSize { get; set; }
    }
}
