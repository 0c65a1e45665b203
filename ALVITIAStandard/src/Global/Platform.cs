using System.Runtime.InteropServices;
using System.Threading;
using ALVITIA.Standard;

/// <summary>
/// The facts of the platform the app runs on. The platform's start code sets what it knows
/// (<see cref="SetApplication"/>, <see cref="SetOperatingSystem"/>, ...); <see cref="AutoDetect"/>
/// fills the rest from the running process.
/// </summary>
public static class Platform
{
    public static MSBuildProperties MSBuild { get; } = new MSBuildProperties();

    public static IApplicationInfo ApplicationDetails { get; private set; }
    public static OperatingSystemInfo OperatingSystemDetails { get; private set; }
    public static RuntimeFrameworkInfo RuntimeFrameworkDetails { get; private set; }
    public static UserInterfaceInfo UserInterfaceDetails { get; private set; }
    public static HardwareInfo HardwareDetails { get; private set; }
    public static ProcessInfo ProcessDetails { get; private set; }

    /// <summary>
    /// True while the app runs under test (UI tests, test server): dialogs and delays shorten.
    /// </summary>
    public static bool TestMode { get; set; }

    /// <summary>
    /// True while the app is in the foreground; background work checks it.
    /// </summary>
    public static bool IsForeground { get; set; }

    /// <summary>
    /// How the platform ends the app (<see cref="Exit"/>); by default the process exits.
    /// </summary>
    public static Action ExitHandler { get; set; }

    /// <summary>
    /// How the platform restarts the app; returns false where it cannot. Unset, no restart is
    /// possible.
    /// </summary>
    public static Func<bool> RestartHandler { get; set; }

    public static global::OperatingSystem OperatingSystem => OperatingSystemDetails?.Type ?? global::OperatingSystem.Unknown;

    public static RuntimeFramework RuntimeFramework => RuntimeFrameworkDetails?.Type ?? RuntimeFramework.Unknown;

    public static UserInterface UserInterface => UserInterfaceDetails?.Type ?? UserInterface.Unknown;

    public static void SetApplication(IApplicationInfo application) => ApplicationDetails = application;
    public static void SetOperatingSystem(OperatingSystemInfo operating_system) => OperatingSystemDetails = operating_system;
    public static void SetRuntimeFramework(RuntimeFrameworkInfo runtime_framework) => RuntimeFrameworkDetails = runtime_framework;
    public static void SetUserInterface(UserInterfaceInfo user_interface) => UserInterfaceDetails = user_interface;
    public static void SetHardware(HardwareInfo hardware) => HardwareDetails = hardware;
    public static void SetProcess(ProcessInfo process) => ProcessDetails = process;

    /// <summary>
    /// Names the calling thread (where it has no name yet).
    /// </summary>
    public static void SetThreadName(string name)
    {
        if (Thread.CurrentThread.Name == null)
            Thread.CurrentThread.Name = name;
    }

    /// <summary>
    /// Fills every detail not set yet from the running process.
    /// </summary>
    public static void AutoDetect()
    {
        if (OperatingSystemDetails == null)
        {
            var type =
                OperatingSystem_IsAndroid() ? global::OperatingSystem.Android :
                RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? global::OperatingSystem.Linux :
                RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? global::OperatingSystem.Windows :
                RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? global::OperatingSystem.MacOS :
                global::OperatingSystem.Unknown;
            var is_subsystem = type == global::OperatingSystem.Linux && RuntimeInformation.OSDescription.Contains("microsoft", StringComparison.OrdinalIgnoreCase);
            SetOperatingSystem(new OperatingSystemInfo(type, RuntimeInformation.OSDescription, Environment.OSVersion.Version.ToString(), is_subsystem));
        }
        if (RuntimeFrameworkDetails == null)
        {
            SetRuntimeFramework(new RuntimeFrameworkInfo(RuntimeFramework.DotNet, RuntimeInformation.FrameworkDescription, Environment.Version.ToString(), !RuntimeFeature_IsDynamicCodeSupported()));
        }
        if (UserInterfaceDetails == null)
        {
            SetUserInterface(new UserInterfaceInfo(UserInterface.Desktop));
        }
        if (HardwareDetails == null)
        {
            SetHardware(new HardwareInfo(null, null, null, null, null, null));
        }
        if (ApplicationDetails == null)
        {
            SetApplication(new _AssemblyApplicationInfo());
        }
        if (ProcessDetails == null)
        {
            SetProcess(new ProcessInfo(null, null, null));
        }
        if (HardwareDetails.AbiFull.Length == 0)
        {
            var arch = RuntimeInformation.ProcessArchitecture;
            var abi_short = arch switch
            {
                Architecture.Arm64 => "arm64",
                Architecture.Arm => "arm32",
                Architecture.X64 => "intel64",
                Architecture.X86 => "intel32",
                _ => "other",
            };
            SetHardware(new HardwareInfo(HardwareDetails.Manufacturer, HardwareDetails.ModelCode, HardwareDetails.ModelName, () => HardwareDetails_MachineName, arch.ToString().ToLowerInvariant(), abi_short));
        }
    }

    private static string HardwareDetails_MachineName => Environment.MachineName;

    private static bool OperatingSystem_IsAndroid() => System.OperatingSystem.IsAndroid();

    private static bool RuntimeFeature_IsDynamicCodeSupported() => System.Runtime.CompilerServices.RuntimeFeature.IsDynamicCodeSupported;

    /// <summary>
    /// Whether the app runs on the system; <c>apple</c> holds on iOS and macOS, <c>DEBUG</c> in a
    /// debug build.
    /// </summary>
    public static bool Is(global::OperatingSystem operating_system)
    {
        switch (operating_system)
        {
            case global::OperatingSystem.apple:
                return OperatingSystem == global::OperatingSystem.iOS || OperatingSystem == global::OperatingSystem.MacOS;
            case global::OperatingSystem.DEBUG:
                return IsDebugBuild;
            case global::OperatingSystem.TEST_RUNTIME_HAS_BLAZED:
                return IsTestRuntime;
            default:
                return OperatingSystem == operating_system;
        }
    }

    /// <summary>
    /// True when the app was built for debugging.
    /// </summary>
    /// <summary>
    /// Android host facts, set by the Android head when it starts.
    /// </summary>
    public static class Android
    {
        /// <summary>
        /// The application context (native calls that need one, e.g. a Bluetooth GATT connection).
        /// </summary>
        public static global::Android.Content.Context AppContext { get; set; }

        /// <summary>
        /// The activity last created, started, resumed or paused (kept by the Android head's
        /// application from the activity lifecycle).
        /// </summary>
        public static global::Android.App.Activity CurrentActivity { get; set; }

        /// <summary>
        /// Raised on each lifecycle step of an activity.
        /// </summary>
        public static event Action<global::Android.App.Activity, ActivityState> ActivityStateChanged;

        public static void SendActivityStateChanged(global::Android.App.Activity activity, ActivityState state)
            => ActivityStateChanged?.Invoke(activity, state);
    }

    /// <summary>
    /// Set by a host whose test runtime drives the app (the console test server).
    /// </summary>
    public static bool IsTestRuntime { get; set; }

    public static bool IsDebugBuild =>
#if DEBUG
        true;
#else
        false;
#endif
    public static bool IsNot(global::OperatingSystem operating_system) => !Is(operating_system);

    /// <summary>
    /// Whether the user interface is of the given kind: <c>Wide</c> holds for tablet and desktop
    /// interfaces, the platform kinds (<c>Android</c>, <c>iOS</c>, <c>UWP</c>, <c>MAC</c>) for the
    /// operating system's own look.
    /// </summary>
    public static bool Is(UserInterface user_interface)
    {
        var current = UserInterface;
        switch (user_interface)
        {
            case UserInterface.Wide:
                return current == UserInterface.Wide || current == UserInterface.Tablet || current == UserInterface.Desktop || current == UserInterface.FULL;
            case UserInterface.Android:
                return current == user_interface || Is(global::OperatingSystem.Android);
            case UserInterface.iOS:
                return current == user_interface || Is(global::OperatingSystem.iOS);
            case UserInterface.UWP:
                return current == user_interface || Is(global::OperatingSystem.Uwp);
            case UserInterface.MAC:
                return current == user_interface || Is(global::OperatingSystem.MacOS);
            case UserInterface.MATERIAL:
                return Is(global::OperatingSystem.Android);
            case UserInterface.PC:
                return current == UserInterface.Desktop || current == UserInterface.FULL;
            case UserInterface.DesktopWPF:
                return (current == UserInterface.Desktop || current == UserInterface.FULL) && Is(global::OperatingSystem.Windows);
            default:
                return current == user_interface;
        }
    }

    public static bool IsNot(UserInterface user_interface) => !Is(user_interface);

    public static bool IsAndroid() => Is(global::OperatingSystem.Android);
    public static bool IsIos() => Is(global::OperatingSystem.iOS);
    public static bool IsUwp() => Is(global::OperatingSystem.Uwp);

    /// <summary>
    /// Ends the app through the platform's <see cref="ExitHandler"/>, or ends the process.
    /// </summary>
    public static void Exit()
    {
        var handler = ExitHandler;
        if (handler != null)
            handler();
        else
            Environment.Exit(0);
    }

    /// <summary>
    /// Restarts the app where the platform can; false where it cannot.
    /// </summary>
    public static bool Restart()
    {
        return RestartHandler?.Invoke() ?? false;
    }

    /// <summary>
    /// The platform facts as "name: value" lines, for the start log.
    /// </summary>
    public static IEnumerable<string> ToFormattedLines(Wrapper wrapper)
    {
        yield return $"Application: {ApplicationDetails?.AppNameShort} ({ApplicationDetails?.AppTitleLong}) {MSBuild.AppVersionName} {MSBuild.GitBranch}";
        yield return $"OperatingSystem: {OperatingSystemDetails?.Type} {OperatingSystemDetails?.Name} {OperatingSystemDetails?.Version}{(OperatingSystemDetails?.IsSubsystem == true ? " (subsystem)" : "")}";
        yield return $"RuntimeFramework: {RuntimeFrameworkDetails?.Type} {RuntimeFrameworkDetails?.Version}{(RuntimeFrameworkDetails?.IsAOT == true ? " (AOT)" : "")}";
        yield return $"UserInterface: {UserInterface}";
        yield return $"Hardware: {HardwareDetails?.Manufacturer} {HardwareDetails?.ModelCode} {HardwareDetails?.ModelName} {HardwareDetails?.AbiFull} {HardwareDetails?.AbiShort}";
        yield return $"Process: {ProcessDetails?.ProcessId}";
        if (wrapper != null)
            yield return $"Wrapper: {wrapper.Id}, {wrapper.GetRegisteredAssembliesCount()} assemblies";
    }

    private sealed class _AssemblyApplicationInfo : IApplicationInfo
    {
        private readonly string _name = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "app";

        public string AppTitleLong => _name;
        public string AppTitleShort => _name;
        public string AppNameShort => _name;
        public string BuildComment => string.Empty;
    }
}
