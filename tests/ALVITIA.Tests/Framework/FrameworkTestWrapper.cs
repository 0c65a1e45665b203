using System;
using System.IO;
using System.Threading.Tasks;
using ALVITIA.Standard;

namespace ALVITIA.Tests.Framework
{
    /// <summary>
    /// A wrapper with the library's services whose storage lies in a fresh temporary folder.
    /// </summary>
    internal static class FrameworkTestWrapper
    {
        public static Wrapper Create(out string folder)
        {
            global::Platform.AutoDetect();
            folder = Path.Combine(Path.GetTempPath(), "alvitia-framework-" + Guid.NewGuid().ToString("N"));
            var wrapper = new Wrapper();
            wrapper.ExcludeServiceScope("Platform", "Android");
            wrapper.Services.AddFromAssembly<global::Wrapper>();
            var paths = wrapper.Get<StoragePathService>();
            paths.SetInternalBaseDirectory(Path.Combine(folder, "internal"));
            paths.SetExternalBaseDirectory(Path.Combine(folder, "external"));
            paths.SetHasCustomDirectories(true);
            return wrapper;
        }

        /// <summary>
        /// Such a wrapper with the retail module and its database set up, as the app's start has it;
        /// with an edition, that edition is the app's first (it gives rows their server: ShopModel.Load
        /// reads its project name).
        /// </summary>
        public static async Task<Wrapper> CreateRetailAsync(string edition = null)
        {
            if (edition != null)
            {
                global::BuildConfig.DetermineInstance(edition);
                global::Platform.SetApplication(global::BuildConfig.Instance);
            }
            var wrapper = Create(out _);
            wrapper.Services.AddFromAssembly<ALVITIA.SQLite.Generic.SQLiteService_Generic>();
            global::Assembly_Module_Retail.LoadAssemblies(wrapper);
            // pages ask the device for their bottom padding on Android, where an earlier host test
            // may have left the process's platform
            wrapper.Services.Add<ALVITIA.PlatformConsole.ConsoleDeviceService, ALVITIA.DeviceInformation.IDeviceService>(int.MaxValue, () => new ALVITIA.PlatformConsole.ConsoleDeviceService());
            await wrapper.SetupDatabaseAccessAsync();
            return wrapper;
        }
    }
}
