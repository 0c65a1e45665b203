/*
 * Boots the Android build once per process and supplies helpers that derive device identity
 * values. Start runs its body only on the first call, then builds the service Wrapper, excludes
 * non-Android platform scopes, describes the application, OS, runtime, hardware and process to
 * Platform, and registers Android services and storage callbacks. AppNameDefault and
 * ApplyMSBuildProperties must be assigned before Start, which reads the first and invokes the
 * second without checks. SaveImei is called on its own; it writes a hashed machine name, its
 * source marker and an encoded database key to the personal folder and copies the first two to
 * external storage.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ALVITIA.Barcode;
using ALVITIA.Standard;

namespace ALVITIA.PlatformAndroid
{
    public static class EntryPoint
    {
        public static string AppNameDefault;
        /// <summary>
        /// Must be set before Start; it is invoked after Platform.AutoDetect and before any
        /// assemblies are loaded.
        /// </summary>
        public static Action ApplyMSBuildProperties;
        /// <summary>
        /// Read and set under _lock so that only one caller gets past the guard; it is set before
        /// any work runs.
        /// </summary>
        private static bool _done = false;
        private static object _lock = new object();

        /// <summary>
        /// Started when the type initializes; both DurationSinceEntrypoint and the
        /// StartupPerformance hook read this same watch.
        /// </summary>
        private static Stopwatch _sw_entrypoint = Stopwatch.StartNew();

        public static TimeSpan DurationSinceEntrypoint
        {
            get
            {
                return _sw_entrypoint.Elapsed;
            }
        }

        public static global::Wrapper Wrapper;

        public static void Start()
        {
            lock (_lock)
            {
                if (_done)
                    return;

                _done = true;
            }

            global::ALVITIA.Forms.StartupPerformance.DurationSinceEntrypointFunc = () => _sw_entrypoint.Elapsed;

            Wrapper = new Wrapper();

            // Excluded before LoadAssemblies and the AddFromAssembly calls below, so these
            // exclusions are in place when those services are registered.
            Wrapper.ExcludeServiceScope("Platform", "iOS");
            Wrapper.ExcludeServiceScope("Platform", "WindowsConsole");
            Wrapper.ExcludeServiceScope("Platform", "WindowsDesktop");
            Wrapper.ExcludeServiceScope("Platform", "MacOSDesktop");
            Wrapper.ExcludeServiceScope("Platform", "MacOSConsole");
            Wrapper.ExcludeServiceScope("Platform", "LinuxConsole");
            Wrapper.ExcludeServiceScope("Platform", "MacOS");
            Wrapper.ExcludeServiceScope("Platform", "Windows");
            Wrapper.ExcludeServiceScope("Platform", "Linux");
            Wrapper.ExcludeServiceScope("Platform", "Desktop");
            Wrapper.ExcludeServiceScope("Platform", "Console");

            string cpu_abi;

            // From API 21, the 64-bit ABI list is used when it has entries, else the full list;
            // its first entry is lowercased, or "unknown" when the list is empty.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                cpu_abi = (Android.OS.Build.Supported64BitAbis.Count > 0 ? Android.OS.Build.Supported64BitAbis : Android.OS.Build.SupportedAbis).FirstOrDefault()?.ToLower() ?? "unknown";
            else
                cpu_abi = Android.OS.Build.CpuAbi;

            // Known ABIs map exactly; others fall back to substring checks, e.g. "armeabi"
            // contains "arm" and gives "arm32", while "unknown" gives "other".
            string hardware_arch = cpu_abi switch
            {
                "arm64-v8a" => "arm64",
                "armeabi-v7a" => "arm32",
                "x86_64" => "intel64",
                "x86" => "intel32",
                _ => cpu_abi.Contains("arm64") ? "arm64" :
                     cpu_abi.Contains("arm") ? "arm32" : "other"
            };

            // BuildConfig.Instance is chosen from AppNameDefault here and must exist before it is
            // handed to Platform.
            global::BuildConfig.DetermineInstance(AppNameDefault);
            global::Platform.SetApplication(global::BuildConfig.Instance);
            global::Platform.SetOperatingSystem(new ALVITIA.Standard.OperatingSystemInfo(global::OperatingSystem.Android, "Android", ((int)global::Android.OS.Build.VERSION.SdkInt).ToString(), false));
            // The version is the display name with "Mono" removed and trimmed; the name is read
            // twice.
            global::Platform.SetRuntimeFramework(new ALVITIA.Standard.RuntimeFrameworkInfo(RuntimeFramework.Mono, Mono.Runtime.GetDisplayName(), Mono.Runtime.GetDisplayName().Replace("Mono", "").Trim(), false));
            global::Platform.SetUserInterface(new UserInterfaceInfo(UserInterface.Desktop));
            // The model name fills two slots; _getMachineName is passed as a method group, so the
            // IMEI lookup and hashing run only when the value is read.
            global::Platform.SetHardware(new ALVITIA.Standard.HardwareInfo(_getManufacturer(), _getModelName(), _getModelName(), _getMachineName, cpu_abi, hardware_arch));
            // Lambdas, so pid, tid and uid are read on each access rather than captured once.
            global::Platform.SetProcess(new ALVITIA.Standard.ProcessInfo(() => global::Android.OS.Process.MyPid(), () => global::Android.OS.Process.MyTid(), () => global::Android.OS.Process.MyUid()));
            global::Platform.SetThreadName("MainThread");

            // Runs after every explicit Set call above.
            global::Platform.AutoDetect();

            ApplyMSBuildProperties();

            MutexHelper.Implementation = new SingleProcessMutexImplementation();
            Assembly_Module_Retail.LoadAssemblies(Wrapper);
            // Android's main thread is its main looper, there before Forms.Init (the start asks for permissions on it first).
            ALVITIA.Standard.MainThread.PlatformIsMainThread = w => Android.OS.Looper.MainLooper.IsCurrentThread;
            // A new Handler on the main looper is created for each posted action.
            ALVITIA.Standard.MainThread.PlatformBeginInvokeOnMainThread = (w, a) => new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(a);

            foreach (string line in global::Platform.ToFormattedLines(Wrapper))
                Console.WriteLine(line);

            global::ALVITIA.Forms.StartupPerformance.Add("EntryPoint: Assemblies loaded");

            global::ALVITIA.Framework.libsyvonex.Instance = new libsyvonex_android();
            // Cache captured by the closure below: the first successful lookup is stored, while an
            // exception returns null and leaves it unset so the next call tries again.
            string external_base_directory = null;
            Wrapper.Get<IStoragePathService>().SetExternalBaseDirectory(() =>
            {
                try
                {
                    if (external_base_directory != null)
                        return external_base_directory;

                    return external_base_directory = global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
                }
                catch (Exception)
                {
                    return null;
                }
            });
            // A single fixed candidate built from the package name.
            string[] _locationsExternalSdcard = { "/storage/extSdCard/Android/data/" + Android.App.Application.Context.PackageName };
            Wrapper.Get<IStoragePathService>().SetPossibleSdcardBaseDirectories(() =>
            {
                try
                {
                    // The returned directories are discarded; an exception is written to the
                    // console and the fixed list is returned either way.
                    Android.App.Application.Context.GetExternalFilesDirs(null);
                }
                catch (Exception ex) { Console.WriteLine(ex); }
                return _locationsExternalSdcard;
            });

            Wrapper.Services.AddFromAssembly<libsyvonex_android>();
            global::ALVITIA.Framework.AppStyle.Initialize(Wrapper);

            // Scheduled before the SQLite and crypto services are added.
            Wrapper.Get<ALVITIA.Framework.FrameworkSettings>().ScheduleReload();
            Wrapper.Services.AddFromAssembly<ALVITIA.SQLite.Android.SQLiteService_Android_Cipher>();
            Wrapper.Services.AddFromAssembly<ALVITIA.Crypto.StandardCryptographyService>();

            Assembly_Module_Retail.LogWrapperMessages(Wrapper);

            ALVITIA.Forms.StartupPerformance.Add("EntryPoint: Entrypoint finished");
        }

        public static void SaveImei()
        {
            try
            {

                var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".machine_name");
                var source_file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".machine_name_source");

                File.WriteAllText(file, _getMachineName());
                File.WriteAllText(source_file, "IMEI");

                // Write Database Key

                string deviceId = _sqliteDeviceId() ?? string.Empty;
                string deviceName = _sqliteDeviceName() ?? string.Empty;
                string androidId = global::Android.Provider.Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId) ?? string.Empty;
                // Nulls become empty strings before joining, e.g. "A" + "B C" + "D" gives "AB CD";
                // deviceId itself may already be the Android ID.
                string key = deviceId + deviceName + androidId;

                var key_file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".sqlite_passphrase");
                // Only the Encrypt result is written, not the plain key.
                File.WriteAllText(key_file, key.Encrypt());

                // _getMachineName runs again here, repeating the telephony lookup and hash.
                Log.Important("IMEI: '" + _getMachineName() + "'");

                // Nested so that a failure copying to external storage is logged on its own and
                // leaves the personal-folder files in place.
                try
                {
                    string external = global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
                    File.WriteAllText(Path.Combine(external, Path.GetFileName(file)), File.ReadAllText(file));
                    File.WriteAllText(Path.Combine(external, Path.GetFileName(source_file)), File.ReadAllText(source_file));
                }
                catch (Exception ex)
                {
                    Log.Fatal("Error in SaveImei external: " + ex);
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("Error in SaveImei: " + ex);
            }
        }
        /// <summary>
        /// Prefers the telephony DeviceId and falls back to the Android ID; on an exception it logs
        /// and returns "-2".
        /// </summary>
        static string _sqliteDeviceId()
        {
            try
            {
                var telephonyManager = global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.TelephonyService) as global::Android.Telephony.TelephonyManager;
                if (telephonyManager == null || telephonyManager.DeviceId == null)
                    return global::Android.Provider.Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                return telephonyManager.DeviceId;
            }
            catch (Exception ex)
            {
                Log.Fatal("Error in DeviceId.get: " + ex);
            }
            return "-2";
        }

        /// <summary>
        /// Avoids naming the maker twice with a case-sensitive prefix check: "Google" with "Google
        /// Pixel" gives "Google Pixel", "Samsung" with "SM-G" gives "Samsung SM-G".
        /// </summary>
        static string _sqliteDeviceName()
        {
            string manufacturer = global::Android.OS.Build.Manufacturer ?? string.Empty;
            string model = global::Android.OS.Build.Model ?? string.Empty;
            if (model.StartsWith(manufacturer))
                return model;
            return manufacturer + " " + model;
        }

        static string _getManufacturer()
        {
            // Upper-cased, then the listed punctuation is trimmed from the ends, then whitespace.
            return (global::Android.OS.Build.Manufacturer ?? string.Empty).ToUpper().Trim(',', '_', '.', ';').Trim();
        }

        static string _getModelName()
        {
            // Both values are upper-cased first, so the prefix check ignores case, e.g. "Xiaomi"
            // and "xiaomi 12" match.
            var manufacturer = (global::Android.OS.Build.Manufacturer ?? string.Empty).ToUpper();
            var model = (global::Android.OS.Build.Model ?? string.Empty).ToUpper();
            if (model.StartsWith(manufacturer))
                model = model.ReplaceStart(manufacturer, "");

            model = model.Trim(',', '_', '.', ';').Trim();

            return model;
        }

        /// <summary>
        /// Uses the telephony DeviceId when non-empty, otherwise the Android ID; the raw value goes
        /// to the console and only the Pseudonymization result is returned.
        /// </summary>
        static string _getMachineName()
        {
            var telephonyManager = global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.TelephonyService) as global::Android.Telephony.TelephonyManager;
            var deviceId = telephonyManager?.DeviceId;
            string machineName;
            if (!string.IsNullOrEmpty(deviceId))
                machineName = deviceId;
            else
                machineName = global::Android.Provider.Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId);

            Console.WriteLine("MachineName: " + machineName);
            return Pseudonymization.MakeVowelConsonantHash(machineName);
        }
    }
}
