/*
 * Reports the battery charge as a percentage and the data partition's free and total bytes. After
 * logging, it returns -1 or (0, 0) when these can't be read.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace ALVITIA.PlatformAndroid
{
  public sealed class AndroidDeviceHealthService : Framework.DeviceHealthService
  {
    public override double GetBatteryLevel()
    {
      try
      {
        // Registering a null receiver for the sticky battery-changed broadcast only returns its
        // last intent; no receiver stays registered.
        Intent battery_intent = Application.Context.RegisterReceiver(null, new IntentFilter(Intent.ActionBatteryChanged));
        int level = battery_intent.GetIntExtra(BatteryManager.ExtraLevel, -1);
        int scale = battery_intent.GetIntExtra(BatteryManager.ExtraScale, -1);

        if (level == -1 || scale == -1)
          return -1;

        // Level over scale as a percent: level 3 with scale 5 gives 60.
        return (((float)level / (float)scale) * 100.0f);
      }
      catch (Exception exc)
      {
        Log.Error(exc);
        return -1;
      }
    }

    public override (long FreeBytes, long TotalBytes) GetDiskSpace()
    {
      try
      {
        StatFs stat = new StatFs(Android.OS.Environment.DataDirectory.AbsolutePath);

        // From API 18 the byte properties are available; older versions multiply block counts by
        // block size as long so the product can't overflow int.
        if ((int)Build.VERSION.SdkInt >= 18)
        {
          return (stat.AvailableBytes, stat.TotalBytes);
        }
        else
        {
          return ((long)stat.AvailableBlocks * (long)stat.BlockSize, (long)stat.BlockCount * (long)stat.BlockSize);
        }
      }
      catch (Exception exc)
      {
        Log.Error(exc);
        return (0, 0);
      }
    }
  }
}
