/*
 * Loads the framework settings object from its config file, caches it, and defines the keys under
 * which framework values are kept in the settings store. _ensureConfigLoaded makes up to 30 load
 * attempts with a growing pause and holds a lock and a mutex around each attempt. It falls back to
 * a fresh DK_SettingsOptions when the file is missing, empty or corrupt, or when loading fails in
 * an unknown way. Each fresh load triggers SendAfterLoad once. ScheduleReload clears the cache, so
 * the next load repeats the whole sequence.
 */
using System;
using System.IO;
using System.Threading;
using ALVITIA.Logging;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
  public sealed class FrameworkSettings : BaseService
  {

    #region Variables

    /// <summary>
    /// Taken before _mutexLoadOrCreate on every load attempt, so the two are always acquired in the
    /// same order.
    /// </summary>
    private readonly object _lockAccess = new object();

    private readonly IMutex _mutexOnAfterLoad = new LazyMutex("settings_onafterload", initAssert: false);
    private readonly IMutex _mutexSave = new LazyMutex("settings_save", initAssert: false);
    private readonly IMutex _mutexLoadOrCreate = new LazyMutex("settings_load", initAssert: false);

    #endregion

    /// <summary>
    /// Returns the main file and two backups, in that order, all in the internal app directory; the
    /// loader receives the whole array together with the attempt index.
    /// </summary>
    public string[] GetFullPaths()
    {
      var path_internal = _wrapper.Get<IStoragePathService>().GetInternalAppDirectory();

      return new[]
      {
    Path.Combine(path_internal, "config.json"),
    Path.Combine(path_internal, "config.json.backup"),
    Path.Combine(path_internal, "config.json.backup2"),
  };
    }

    /// <summary>
    /// Null means not yet loaded or reload requested; it is set only inside the load loop, to the
    /// parsed object or to fresh defaults.
    /// </summary>
    private DK_SettingsOptions _config_cached = null;

    #region Members

    /// <summary>
    /// Only clears the cache. Nothing is read until the next _ensureConfigLoaded call, which also
    /// runs SendAfterLoad again.
    /// </summary>
    public void ScheduleReload() => _config_cached = null;

    /// <summary>
    /// Delayed setup after app start.
    /// </summary>
    public void HandleLoadAfterAppStart()
    {
      // Prevents two app-start calls from running the load and the app-start hook at the same
      // time; the load takes its own lock and mutex inside.
      using(_mutexOnAfterLoad.Acquire(_wrapper))
      {

        _ensureConfigLoaded().SendAfterAppStart(_wrapper);
      }
    }

    /// <summary>
    /// Returns the cached object, without locking, when one exists. Otherwise it tries up to 30
    /// loads and returns null if every attempt ended in FILE_READ_FAILURE or an exception, because
    /// those outcomes leave config unset.
    /// </summary>
    private DK_SettingsOptions _ensureConfigLoaded()
    {
      var config = _config_cached;

      if (config == null)
      {
        for (int i = 0; config == null && i < 30; i++)
        {
          // There is no pause before the first try; attempt i waits 50*(i+1) ms, so 100 ms before
          // the second and 1500 ms before the thirtieth, about 23.2 s in total if every attempt
          // fails.
          if (i != 0)
            Thread.Sleep(TimeSpan.FromMilliseconds(50 * (i + 1)));

          lock (_lockAccess)
          {
            using (_mutexLoadOrCreate.Acquire(_wrapper))
            {
              if (config == null)
              {
                try
                {
                  // The result comes back as an out object plus a LoadObjectResult code, and the
                  // code decides what gets cached.
                  DK_SettingsFileHelper<DK_SettingsOptions>.Load(_wrapper,
                    GetFullPaths(),
                    i,
                    out var settings_option,
                    out var error);

                  switch (error)
                  {

                    // These outcomes end the loop with a new default object cached, so a missing
                    // or corrupt file yields default settings instead of another attempt.
                    case LoadObjectResult.UNKNOWN_ERROR:
                    case LoadObjectResult.FILE_DOES_NOT_EXIST:
                    case LoadObjectResult.FILE_IS_EMPTY:
                    case LoadObjectResult.OBJ_DESERIALIZATION_FAILED_FILE_CORRUPTED:

                      {
                        config = new DK_SettingsOptions();
                        _config_cached = config;
                      }

                      break;

                    case LoadObjectResult.OBJ_SUCCESS:

                      {
                        config = settings_option;
                        _config_cached = config;
                      }

                      break;

                    // Leaves config null, so the loop tries again after the next pause.
                    case LoadObjectResult.FILE_READ_FAILURE:
                      break;
                  }
                }
                catch (Exception ex)
                {
                  // The exception is logged and, like a read failure, leaves config null for
                  // another attempt.
                  Log.Fatal(ex);
                }
              }
            }
          }
        }

        // Runs only on the path where a load took place, not when the cache was already filled,
        // and is skipped when all attempts failed.
        config?.SendAfterLoad(_wrapper);
      }

      return config;
    }

    #endregion

    #region Keys

    /// <summary>
    /// Keys are converted implicitly from these strings; the string is what the store looks up, so
    /// renaming it loses access to values saved under the old name.
    /// </summary>
    public static readonly SettingsKey SyncMobiledataFileUpload = "sync.mobiledata.file.upload";
    public static readonly SettingsKey SyncMobiledataFileDownload = "sync.mobiledata.file.download";

    public static readonly SettingsKey CameraReviewDisabled = "hardware.camera.review.disabled_1";
    public static readonly SettingsKey CameraTorchState = "hardware.camera.torch.state";
    public static readonly SettingsKey CameraImplementation = "hardware.camera.implementation";
    public static readonly SettingsKey CameraScaleFactor = "hardware.camera.scalefactor";
    public static readonly SettingsKey CameraUseOldThumbnailGeneration = "hardware.useoldthumbnailcode";
    public static readonly SettingsKey CameraThumbnailDebug = "hardware.thumbnails.debug";
    public static readonly SettingsKey CameraSensorAspectRatio = "hardware.camera.sensor.aspectratio";

    public static readonly SettingsKey HardwareLocationState = "hardware.location.state";

    /// <summary>
    /// This key and the three database keys below are seeded from DK_SettingsOptions in its
    /// SendAfterLoad.
    /// </summary>
    public static readonly SettingsKey ReadyForBackgroundSync = "database.readyforbackgroundsync";
    
    public static readonly SettingsKey AllUsersEverLoggedIn = "auth.all_user_ids";

    public static readonly SettingsKey DatabaseIsDirty = "database.isdirty";
    public static readonly SettingsKey DatabaseDirtyTables = "database.dirtytables";
    public static readonly SettingsKey DatabaseLastTableResetFile = "database.lasttableresetfile";

    public static readonly SettingsKey TimeIsTimeEnabled = "time.enabled";
    public static readonly SettingsKey TimeIsRecordingEnabled = "time.recording.enabled";
    public static readonly SettingsKey TimeIsTimeWorking = "time.working";
    public static readonly SettingsKey TimeIsIconVisible = "time.icon.visible";
    public static readonly SettingsKey TimeUserGeotrackingMode = "time.geotracking.mode";
    public static readonly SettingsKey SingleGeotrackingRequest = "time.geotracking.singlerequest";

    public static readonly SettingsKey TimestampLastLogin = "auth.time.lastlogin";
    public static readonly SettingsKey TimestampAutoSetup = "auth.time.autosetup";

    public static readonly SettingsKey ServerClusterOption = "auth.servercluster.option";

    public static readonly SettingsKey LegalHasAllConsents = "legal.hasallconsents";

    public static readonly SettingsKey SyncTimestampLastUploadRows = "sync.time.lastrowupload";
    public static readonly SettingsKey SyncTimestampLastDownloadRows = "sync.time.lastrowdownload";
    public static readonly SettingsKey SyncTimestampLastUploadFiles = "sync.time.lastfileupload";

    /// <summary>
    /// SendAfterAppStart reads and rewrites the version keys when the installed build differs from
    /// the running one.
    /// </summary>
    public static readonly SettingsKey ReleaseState = "version.releasestate";
    public static readonly SettingsKey UpdateAvailableToVersion = "version.updateavailabletoversion";
    public static readonly SettingsKey AppVersionInitialBuildNumber = "version.initialbuildnumber";
    public static readonly SettingsKey AppVersionInstalledBuildNumber = "version.installedbuildnumber";
    public static readonly SettingsKey AppVersionInstalledName = "version.installedname";

    public static readonly SettingsKey ResponsiveFormMode = "form.responsive.mode";
    public static readonly SettingsKey IsTranslationUsageEnabled = "translation.usage.enabled";

    public static readonly SettingsKey DebugIsCommandInputVisible = "debug.commandinput.visible";
    public static readonly SettingsKey DebugForceBenchmark = "debug.forcebenchmark";
    public static readonly SettingsKey DebugModeModelProperties = "debug.modelproperties";
    public static readonly SettingsKey DebugVisibilityDiagnostics = "debug.visibilitydiagnostics";

    /// <summary>
    /// Holds a comma-joined list of long ids; see GetRecentShopIds and SetRecentShopIds.
    /// </summary>
    public static readonly SettingsKey RecentShopIds = "shop.recentshopids";

    public static readonly SettingsKey SyncHideDetails = "sync.ui.hidedetails";
    public static readonly SettingsKey SyncCanHideDetails = "sync.ui.canhidedetails";

    public static readonly SettingsKey FmsSurveysShowAllIfRoot = "fms.showallsurveysifroot";

    public static readonly SettingsKey DeviceActivityIndicatorsEnabled = "deviceactivity.enabled";
    public static readonly SettingsKey HttpsDisabled = "https.disable";

    public static readonly SettingsKey TimeRedirectIfNotWorking = "time.redirectifstatenotworking";

    public static readonly SettingsKey SyncOnlineModeEnabled = "sync.online_mode.enabled";
    /// <summary>
    /// Read through GetSyncChunkUploadChunkSize, which defaults it to 131072 and rounds it up to a
    /// multiple of 8192.
    /// </summary>
    public static readonly SettingsKey SyncChunkUploadChunkSize = "sync.chunks.chunksize";

    public static readonly SettingsKey SyncShouldShowSyncStateOnMainPage = "sync.syncstate.showonmainpage";

    #endregion

  }
}
