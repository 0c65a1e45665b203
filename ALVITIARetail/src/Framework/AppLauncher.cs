using System.Threading.Tasks;
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The badge count on the app's launcher icon (the number of items waiting for upload). The
    /// count is kept in a setting that the platform's launcher badge reads.
    /// </summary>
    public static class AppLauncher
    {
        public static void SetBadgeCountThreaded(Wrapper wrapper, int count)
        {
            Task.Run(() =>
            {
                try
                {
                    var settings = wrapper.Settings();
                    if (!(bool)settings.Get(FormsSettings.AppLauncherBadgeCountEnabled))
                    {
                        count = 0;
                    }
                    if ((long)settings.Get(FormsSettings.AppLauncherBadgeCountValue) != count)
                    {
                        settings.Set(FormsSettings.AppLauncherBadgeCountValue, (long)count);
                    }
                }
                catch (System.Exception ex)
                {
                    Log.Error(ex);
                }
            });
        }
    }
}
