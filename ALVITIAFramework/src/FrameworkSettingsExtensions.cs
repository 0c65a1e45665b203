/*
 * Extension methods on Wrapper that read and write framework settings with conversions and
 * defaults, decide whether geotracking may run or send, and carry out the app-start settings work.
 * Both geotracking checks combine the stored TimeUserGeotrackingMode with any pending single
 * request. SendAfterAppStart first loads the framework settings through FrameworkSettings and then
 * applies debug flags. It then compares the stored build number with the running one and records
 * an install or an upgrade; an upgrade also marks a fixed set of tables as dirty.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Logging;
using ALVITIA.Standard;

using static ALVITIA.Framework.FrameworkSettings;
using TimeUserGeotrackingMode = ALVITIA.Standard.TimeUserGeotrackingMode;

namespace ALVITIA.Framework
{

  public static class FrameworkSettingsExtensions
  {

    #region Members

    public static ImmutableArray<RowIdentifier> GetRecentShopIds(this Wrapper wrapper)
    {
      var value = wrapper.Settings().Get(RecentShopIds);

      // A null stored value counts as an empty string before splitting on commas; each part goes
      // through ToLong and a cast to RowIdentifier, keeping order and duplicates.
      return ((string)value ?? string.Empty)
        .Split(',')
        .Select(i => (RowIdentifier)i.ToLong())
        .ToImmutableArray();
    }

    /// <summary>
    /// Writes the ids as longs joined by commas, the format that GetRecentShopIds splits.
    /// </summary>
    public static void SetRecentShopIds(this Wrapper wrapper, ImmutableArray<RowIdentifier> value)
    {
      var joined = value
        .Select(i => (long)i)
        .Join(",");

      wrapper.Settings().Set(
        RecentShopIds,
        joined);
    }

    public static int GetSyncChunkUploadChunkSize(this Wrapper wrapper)
    {
      // Stored in APP_FILE with NORMAL priority and IS_SYNC differentiation; the default 128*1024
      // = 131072 is written as a string.
      var storageParameters = new SettingsStorageParameters
      {
        Storage = SettingsStorage.APP_FILE,
        Priority = SettingsPriority.NORMAL,
        Differentiated = new[]
        {
          DifferentiatedParameters.IS_SYNC
        }
      };
      var setting_str = wrapper.Settings()
        .GetOrEnsureExists(
          SyncChunkUploadChunkSize,
          () => (128 * 1024).ToString(),
          storageParameters);

      var setting_num = (int)setting_str;

      // Values below 8192 are raised to 8192, then every value is rounded up to the next multiple
      // of 8192: 10000 gives ceil(10000/8192) = 2, so 16384, while 131072 stays as it is.
      if (setting_num < 8 * 1024)
        setting_num = 8 * 1024;

      setting_num = (int)(Math.Ceiling(setting_num / (8 * 1024d)) * 8 * 1024);

      return setting_num;
    }

    /// <summary>
    /// Stores the value unchanged; the minimum and the rounding apply only when it is read back.
    /// </summary>
    public static void SetSyncChunkUploadChunkSize(this Wrapper wrapper, int value)
    {
      wrapper.Settings()
        .Set(
          SyncChunkUploadChunkSize,
          value);
    }

    public static void LogTimeState(this Wrapper wrapper)
    {
      Log.Information("time state: " + wrapper.GetTimeState());
    }

    public static string GetTimeState(this Wrapper wrapper)
    {
      // Builds a JSON-like string for logging; the first three entries are quoted setting values,
      // while single_request is the request object's text, unquoted and empty when there is no
      // request.
      return "{ " +
        $@"""geotracking_mode"": ""{wrapper.Settings().Get(FrameworkSettings.TimeUserGeotrackingMode)}"", " +
        $@"""is_time_enabled"": ""{wrapper.Settings().Get(FrameworkSettings.TimeIsTimeEnabled)}"", " +
        $@"""is_time_working"": ""{wrapper.Settings().Get(FrameworkSettings.TimeIsTimeWorking)}"", " +
        $@"""single_request"": {wrapper.HasRequestedSingleGeotrackingRecently()}" +
        " }";
    }

    /// <summary>
    /// Returns the stored request only when it deserializes to an object with a non-null
    /// RequestTimestamp; expiry is not checked here, so callers test IsExpired.
    /// </summary>
    public static DelayedGeotrackingRequest HasRequestedSingleGeotrackingRecently(this Wrapper wrapper)
    {
      var geotrackingRequest = DelayedGeotrackingRequest.Deserialize((string)wrapper.Settings().Get(SingleGeotrackingRequest));

      if (geotrackingRequest != null
        && geotrackingRequest.RequestTimestamp.IsNotNull())
      {
        return geotrackingRequest;
      }

      return null;
    }

    public static bool CanPerformGeotracking(this Wrapper wrapper)
    {
      var geotrackingRequest = wrapper.HasRequestedSingleGeotrackingRecently();

      var geotrackingMode = (TimeUserGeotrackingMode)(long)wrapper.Settings().Get(FrameworkSettings.TimeUserGeotrackingMode);

      bool shouldPerform = false;

      // Only NEVER gives false; every other mode, including unrecognised values that reach
      // default, allows geotracking.
      switch (geotrackingMode)
      {

        case TimeUserGeotrackingMode.WORKING:
          shouldPerform = true;
          break;

        case TimeUserGeotrackingMode.WORKTIME:
          shouldPerform = true;
          break;

        case TimeUserGeotrackingMode.ALWAYS:
          shouldPerform = true;
          break;

        case TimeUserGeotrackingMode.NEVER:
          shouldPerform = false;
          break;

        case TimeUserGeotrackingMode.SINGLE:
        default:
          shouldPerform = true;
          break;

      }

      return shouldPerform;
    }

    public static bool CanSendGeotracking(this Wrapper wrapper)
    {
      var geotrackingRequest = wrapper.HasRequestedSingleGeotrackingRecently();

      var geotrackingMode = (TimeUserGeotrackingMode)(long)wrapper.Settings().Get(FrameworkSettings.TimeUserGeotrackingMode);

      bool shouldSend = false;

      switch (geotrackingMode)
      {

        case TimeUserGeotrackingMode.WORKING:
          // WORKING sends when time tracking is both enabled and working, or when a single request
          // exists and has not expired.
          shouldSend |= (bool)wrapper.Settings().Get(TimeIsTimeEnabled) && (bool)wrapper.Settings().Get(TimeIsTimeWorking);
          shouldSend |= geotrackingRequest != null && !geotrackingRequest.IsExpired;
          break;

        case TimeUserGeotrackingMode.WORKTIME:
          // WORKTIME checks only the working flag, not whether time tracking is enabled, and then
          // applies the same single-request rule.
          shouldSend |= (bool)wrapper.Settings().Get(TimeIsTimeWorking);
          shouldSend |= geotrackingRequest != null && !geotrackingRequest.IsExpired;
          break;

        case TimeUserGeotrackingMode.ALWAYS:
          shouldSend = true;
          break;

        case TimeUserGeotrackingMode.NEVER:
          shouldSend = false;
          break;

        case TimeUserGeotrackingMode.SINGLE:
        default:
          // SINGLE and any unrecognised mode send only for an unexpired single request.
          shouldSend |= geotrackingRequest != null && !geotrackingRequest.IsExpired;
          break;

      }

      return shouldSend;
    }

    public static bool ShouldShowSyncStateOnMainPage(this Wrapper wrapper)
    {
      var storageParameters = new SettingsStorageParameters
      {
        Storage = SettingsStorage.APP_FILE,
        Priority = SettingsPriority.NORMAL,
        Differentiated = new[]
        {
          DifferentiatedParameters.IS_SYNC
        }
      };
      // Defaults to "1" when missing; any stored string other than exactly "1" means false.
      return (string)wrapper.Settings()
         .GetOrEnsureExists(
           SyncShouldShowSyncStateOnMainPage,
           () => "1",
           storageParameters) == "1";
    }

    public static void SendAfterAppStart(this Wrapper wrapper)
    {

      // Wrapped on its own so that a failed settings load is logged and the version handling below
      // still runs.
      try
      {
        wrapper.Get<FrameworkSettings>().HandleLoadAfterAppStart();
      }
      catch (Exception ex)
      {
        Log.Error(ex);
      }

      try
      {
        var installed_name = (string)wrapper.Settings().Get(AppVersionInstalledName);
        // A build number of 0 is treated below as no previous installation.
        var installed_build = (long)wrapper.Settings().Get(AppVersionInstalledBuildNumber);
        var initial_build = (long)wrapper.Settings().Get(AppVersionInitialBuildNumber);

        // Enable benchmarking
        DK_Benchmark.IsEnabled |= (bool)wrapper.Settings().Get(DebugForceBenchmark);

        // Enable form translation usage
        Forms.TranslationUsage.IsEnabled = (bool)wrapper.Settings().Get(IsTranslationUsageEnabled);

        // Check app versions
        Log.Debug($"build_installed: {installed_build} vs {Platform.MSBuild.AppVersionBuild}");
        // A build number that differs in either direction counts as a version change.
        if (installed_build != Platform.MSBuild.AppVersionBuild.ToLong())
        {

          // ! distinguish between initial install and version check
          try
          {
            var update_info = "";

            if (true)
            {
              // Builds a readable diff of the version names part by part: equal characters are
              // copied, and differing runs are collected and written as {old => new}. From 1.2.3
              // to 1.2.10, the first two parts match, then 3 and 10 differ at the first character
              // and 10 has an extra one, giving 1.2.{3 => 10}.
              var part_installed = installed_name.Split('.');
              var part_new = Platform.MSBuild.AppVersionName.Split('.');

              // Runs to the larger part count; a part missing on one side counts as empty, so
              // extra parts appear as { => 4} or {4 => }.
              for (int i = 0; i < part_installed.Length || i < part_new.Length; i++)
              {
                if (i > 0)
                  update_info += ".";

                var chars_installed = i < part_installed.Length ? part_installed[i].ToCharArray() : new char[0];
                var chars_new = i < part_new.Length ? part_new[i].ToCharArray() : new char[0];

                var group_installed = "";
                var group_new = "";
                for (int c = 0; c < chars_installed.Length || c < chars_new.Length; c++)
                {
                  if (c < chars_installed.Length && c < chars_new.Length && chars_installed[c] == chars_new[c])
                  {
                    update_info += chars_installed[c];

                    if (!string.IsNullOrEmpty(group_installed) || !string.IsNullOrEmpty(group_new))
                    {
                      update_info += "{" + group_installed + " => " + group_new + "}";
                      group_installed = "";
                      group_new = "";
                    }
                  }
                  else
                  {
                    if (c < chars_installed.Length)
                      group_installed += chars_installed[c];
                    if (c < chars_new.Length)
                      group_new += chars_new[c];
                  }
                }

                // Writes out a run of differences that is still open at the end of the part.
                if (!string.IsNullOrEmpty(group_installed) || !string.IsNullOrEmpty(group_new))
                {
                  update_info += "{" + group_installed + " => " + group_new + "}";
                  group_installed = "";
                  group_new = "";
                }
              }
            }

            // An exception here skips the install or upgrade recording and is caught below.
            var user_names = wrapper.AuthenticationDetails.CurrentUser.user_names.ToString();
            Log.Information($"App version changed: {installed_name} to {Platform.MSBuild.AppVersionName} ({update_info})");

            // A first installation sets both build numbers and the installed name to the running
            // version.
            if (installed_build == 0)
            {
              // installation
              Log.Mail($"[SETUP] App Installation: {Platform.ApplicationDetails.AppNameShort} {Platform.MSBuild.AppVersionName} {user_names}");
              Log.Debug($"initial build number: {Platform.MSBuild.AppVersionBuild}");
              wrapper.Settings().Set(AppVersionInitialBuildNumber, Platform.MSBuild.AppVersionBuild);
              wrapper.Settings().Set(AppVersionInstalledBuildNumber, Platform.MSBuild.AppVersionBuild);
              wrapper.Settings().Set(AppVersionInstalledName, Platform.MSBuild.AppVersionName);
            }
            else
            {
              // upgrade
              Log.Mail($"[SETUP] App Upgrade: {Platform.ApplicationDetails.AppNameShort} {update_info} {user_names}");

              // ! Explizit: set initial build number in case it was lost
              if (initial_build == 0)
                wrapper.Settings().Set(AppVersionInitialBuildNumber, Platform.MSBuild.AppVersionBuild);
              wrapper.Settings().Set(AppVersionInstalledBuildNumber, Platform.MSBuild.AppVersionBuild);
              wrapper.Settings().Set(AppVersionInstalledName, Platform.MSBuild.AppVersionName);

              // Puts six tables in front of the existing comma-separated dirty list and drops
              // empty entries, such as the one an empty stored list yields; entries already
              // present are not merged.
              wrapper.Settings().Set(DatabaseDirtyTables, new[]
              {
  "user",
  "user2tenant",
  "acl_group",
  "app_permission_page",
  "app_permission_control",
  "expression_function"
}
              .Concat(wrapper.Settings().Get(DatabaseDirtyTables)
                .ToString().Split(','))
              .Where(s => !string.IsNullOrEmpty(s))
              .Join(","));

              wrapper.Settings().Set(DatabaseIsDirty, true);
            }

          }
          catch (Exception ex)
          {

            // A failure while recording the version change is logged as fatal here and does not
            // reach the outer handler.
            Log.Fatal("{0}", ex);
          }
        }
      }
      catch (Exception ex)
      {
        Log.Fatal("{0}", ex);
      }
    }

    #endregion

  }
}
