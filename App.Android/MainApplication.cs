using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Runtime;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// The Android application of the edition it was built for (the build property Edition, by
    /// default estore_tallerel, the edition _MSBuild_App_Android was built for). Its static
    /// constructor hands EntryPoint the edition and the build facts before
    /// FrameworkMainApplication's constructor runs EntryPoint.Start.
    /// </summary>
    [Application(Label = "ALVITIA", AllowBackup = false, LargeHeap = true)]
    public class MainApplication : FrameworkMainApplication
    {
        public static readonly string Edition = typeof(MainApplication).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == nameof(Edition)).Value;

        static MainApplication()
        {
            EntryPoint.AppNameDefault = Edition;
            EntryPoint.ApplyMSBuildProperties = _MSBuild_App_Android.Apply;
            MainActivity = typeof(MainActivity);
        }

        public MainApplication()
        {
            _addHeadServices();
        }

        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            _addHeadServices();
        }

        /// <summary>
        /// The platform's services (camera, geotracking, notifications, ...) are this assembly's
        /// PlatformAndroid classes: they join the library's services EntryPoint.Start loaded, over the
        /// generic ones they derive from.
        /// </summary>
        private static void _addHeadServices() => EntryPoint.Wrapper.Services.AddFromAssembly<MainApplication>();
    }
}
