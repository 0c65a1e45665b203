/*
 * Clears the image loader's disk cache by recursively deleting its folder under the app cache
 * directory; any failure, including a missing folder, is only logged as a warning.
 */
using Android.App;
using ALVITIA.Framework;
using System.IO;

namespace ALVITIA.PlatformAndroid
{

  public sealed class AndroidNativeCacheService : BaseService, INativeCacheService
  {
    public void ClearCaches()
    {
      try
      {
        // Foward image loads cache folder
        Directory.Delete(
          Path.Combine(Application.Context.CacheDir.AbsolutePath, "FFSimpleDiskCache"),
          true);
      }
      catch (System.Exception e)
      {
        Log.Warning(e);
      }
    }
  }

}
