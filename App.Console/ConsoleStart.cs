using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using ALVITIA.Standard;
using Mono.Options;

namespace ALVITIA.PlatformConsole
{
    /// <summary>
    /// One-time start of the app on the LinuxConsole platform, as PlatformAndroid's EntryPoint.Start
    /// does it on a phone: the wrapper without the other platforms' services, the platform facts,
    /// storage paths in the folder given, settings, SQLite and crypto services.
    /// </summary>
    public static class ConsoleStart
    {
        private static readonly Stopwatch _sw_entrypoint = Stopwatch.StartNew();
        private static readonly object _lock = new object();

        public static global::Wrapper Wrapper { get; private set; }

        public static void Start(ConsoleOptions options)
        {
            lock (_lock)
            {
                if (Wrapper != null)
                    return;
                Wrapper = new global::Wrapper();
            }

            global::ALVITIA.Forms.StartupPerformance.DurationSinceEntrypointFunc = () => _sw_entrypoint.Elapsed;

            foreach (var other in new[] { "iOS", "Android", "WindowsConsole", "WindowsDesktop", "MacOSDesktop", "MacOSConsole", "MacOS", "Windows", "Desktop" })
                Wrapper.ExcludeServiceScope("Platform", other);

            global::BuildConfig.DetermineInstance(options.Edition);
            if (!global::BuildConfig.HasInstance)
                throw new OptionException("--edition: no edition " + options.Edition + " (a namespace with a BuildConfig_Local)", "edition");
            global::Platform.SetApplication(global::BuildConfig.Instance);
            global::Platform.SetOperatingSystem(new OperatingSystemInfo(global::OperatingSystem.Linux, RuntimeInformation.OSDescription, Environment.OSVersion.Version.ToString(),
                RuntimeInformation.OSDescription.Contains("microsoft", StringComparison.OrdinalIgnoreCase)));
            global::Platform.SetUserInterface(new UserInterfaceInfo(UserInterface.Desktop));
            global::Platform.SetHardware(new HardwareInfo(_dmi("sys_vendor"), _dmi("product_name"), _dmi("product_name"), () => Environment.MachineName,
                RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant(), _abiShort(RuntimeInformation.ProcessArchitecture)));
            global::Platform.SetProcess(new ProcessInfo(() => Environment.ProcessId, () => Environment.CurrentManagedThreadId, null));
            global::Platform.SetThreadName("MainThread");
            global::Platform.TestMode = options.TestMode;
            global::Platform.IsForeground = true;

            global::Platform.AutoDetect();
            _applyBuildProperties();

            MutexHelper.Implementation = new SingleProcessMutexImplementation();
            Assembly_Module_Retail.LoadAssemblies(Wrapper);

            foreach (string line in global::Platform.ToFormattedLines(Wrapper))
                Console.WriteLine(line);

            global::ALVITIA.Forms.StartupPerformance.Add("ConsoleStart: Assemblies loaded");

            Directory.CreateDirectory(options.Storage);
            var storage = Wrapper.Get<IStoragePathService>();
            storage.SetHasCustomDirectories(true);
            storage.SetInternalBaseDirectory(options.Storage);
            storage.SetExternalBaseDirectory(Path.Combine(options.Storage, "external"));
            storage.SetPossibleSdcardBaseDirectories(() => Array.Empty<string>());

            // Kept in memory only: a later start without --server goes to the editions' own URLs.
            if (!string.IsNullOrEmpty(options.Server))
                Wrapper.Settings().Set(ServerService.ServerUrlOverride, options.Server, new SettingsStorageParameters { Storage = SettingsStorage.UNKNOWN });

            Wrapper.Get<ALVITIA.Framework.FrameworkSettings>().ScheduleReload();
            Wrapper.Services.AddFromAssembly<ALVITIA.SQLite.Generic.SQLiteService_Generic>();
            Wrapper.Services.AddFromAssembly<ALVITIA.Crypto.StandardCryptographyService>();
            Wrapper.Services.AddFromAssembly<ConsoleBluetoothService>();
            Assembly_Module_Retail.LogWrapperMessages(Wrapper);

            global::ALVITIA.Forms.StartupPerformance.Add("ConsoleStart: finished");
        }

        /// <summary>
        /// The build facts the Android head's generated class gives, from this program's assembly.
        /// </summary>
        private static void _applyBuildProperties()
        {
            var assembly = Assembly.GetEntryAssembly() ?? typeof(ConsoleStart).Assembly;
            var name = assembly.GetName();
            global::Platform.MSBuild.ProjectName = name.Name;
            global::Platform.MSBuild.ExecutableName = name.Name;
            global::Platform.MSBuild.AppVersionName = name.Version?.ToString(3) ?? "";
            global::Platform.MSBuild.AppVersionMajor = name.Version?.Major.ToString() ?? "";
            global::Platform.MSBuild.AppVersionMinor = name.Version?.Minor.ToString() ?? "";
            global::Platform.MSBuild.AppVersionPatch = name.Version?.Build.ToString() ?? "";
            global::Platform.MSBuild.TargetFrameworkVersion = AppContext.TargetFrameworkName ?? "";
            global::Platform.MSBuild.CompilerOS = RuntimeInformation.OSDescription;
        }

        private static string _dmi(string name)
        {
            try
            {
                return File.ReadAllText("/sys/class/dmi/id/" + name).Trim();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string _abiShort(Architecture architecture)
        {
            switch (architecture)
            {
                case Architecture.Arm64: return "arm64";
                case Architecture.Arm: return "arm32";
                case Architecture.X64: return "intel64";
                case Architecture.X86: return "intel32";
                default: return "other";
            }
        }
    }
}
