/*
 * Holds the settings that are read from and written to JSON, and after a load copies some of them
 * into the wrapper's settings store. Because of the opt-in attribute, only members marked
 * JsonProperty are serialized. SendAfterLoad logs the time state, registers the language, the
 * database dirty values and the background sync flag with LOCAL priority, and then reads the debug
 * flag. The save and app-start hooks do nothing.
 */
using Newtonsoft.Json;
using ALVITIA.Standard;
using System.Collections.Generic;
using System.Linq;

namespace ALVITIA.Framework
{

  /// <summary>
  /// Settings, consolidated for simplified conversion to and from JSON.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public class DK_SettingsOptions : ISettingsType
  {

    #region Special Fields

    [JsonProperty("language_code--3")]
    public string __Language { get; set; }
    [JsonProperty("has_all_legal_consent")]
    public bool __HasAllLegalConsents { get; set; } = false;
    [JsonProperty("current_user_password")]
    public string EncryptedCurrentUserPassword { get; set; } = string.Empty;
    [JsonProperty("device_user_password")]
    public string EncryptedDeviceUserPassword { get; set; } = string.Empty;

    [JsonProperty("background_sync_ready")]
    public bool __ReadyForBackgroundSync { get; set; }

    [JsonProperty("database_is_dirty")]
    public bool __DatabaseIsDirty { get; set; }
    /// <summary>
    /// Serialized as a JSON array, but SendAfterLoad hands it to the settings store as one
    /// comma-joined string.
    /// </summary>
    [JsonProperty("database_dirty_tables")]
    public List<string> __DatabaseDirtyTables { get; set; } = new List<string>();
    /// <summary>
    /// Excluded from JSON, so it is never restored from the file, yet SendAfterLoad still reads its
    /// UnixTimeSeconds.
    /// </summary>
    [JsonIgnore]
    public UnixTimestamp __DatabaseLastTableResetFile { get; set; }

    #endregion

    #region ISettingsType Members

    public void SendAfterLoad(Wrapper wrapper)
    {

      wrapper.LogTimeState();

      var s = wrapper.Settings();
      var parameters = new SettingsStorageParameters
      {
        Priority = SettingsPriority.LOCAL,
        Storage = SettingsStorage.UNKNOWN
      };
      s.EnsureExists(StandardSettings.Language, () => __Language, parameters);
      s.EnsureExists(FrameworkSettings.DatabaseDirtyTables, () => __DatabaseDirtyTables.Join(","), parameters);
      s.EnsureExists(FrameworkSettings.DatabaseIsDirty, () => __DatabaseIsDirty, parameters);
      s.EnsureExists(FrameworkSettings.DatabaseLastTableResetFile, () => __DatabaseLastTableResetFile.UnixTimeSeconds, parameters);
      s.EnsureExists(FrameworkSettings.ReadyForBackgroundSync, () => __ReadyForBackgroundSync, parameters);
      // The debug flag uses NORMAL priority in APP_FILE storage, unlike the LOCAL values above,
      // and defaults to false when created here.
      Standard.Settings.DEBUG = (bool)s.GetOrEnsureExists(
        new SettingsKey("debug.settings"),
        () => false,
        new SettingsStorageParameters
        {
          Priority = SettingsPriority.NORMAL,
          Storage = SettingsStorage.APP_FILE
        });
    }

    public void SendAfterSave(Wrapper wrapper)
    {
    }

    public void SendAfterAppStart(Wrapper wrapper)
    {
    }

    #endregion
  }
}
