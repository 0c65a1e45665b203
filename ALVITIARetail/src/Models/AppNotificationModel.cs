/*
 * Holds one row of the app_notification table and hands its id, title, text and priority to the
 * notification system through explicit INotificationTemplate methods. Whether a notification has
 * been displayed or seen on this device is kept as marker files in the app's internal
 * "notifications" directory, not in the columns. The files are named by GetHash, which mixes the
 * row id with the title, message and time window, so editing any of those gives a new name and the
 * notification reads as neither displayed nor seen again. ReportDisplayed and ReportSeen create
 * those files and log a state record, and IsDisplayed and IsSeen only test that the files exist.
 */
namespace ALVITIA.Models
{
    using System.IO;
    using System.Linq;
    using ALVITIA.Compression;
    using ALVITIA.Crypto;
    using ALVITIA.DatabaseSchema;
    using ALVITIA.Expressions;
    using ALVITIA.Forms;
    using ALVITIA.Logging;
    using ALVITIA.Standard;
    using ALVITIA.Standard.Attributes;
    using ALVITIA.Standard.JsonConverters;
    using Newtonsoft.Json;
    using static Platform;

    [Table ("app_notification")]
    public sealed class AppNotificationModel : Model<AppNotificationTable>, INotificationTemplate
    {
        int INotificationTemplate.GetNotificationNativeId ()
        {
            // The base model's unique_key, cast to int, is used as the platform-level notification
            // id.
            return (int)unique_key;
        }

        string INotificationTemplate.GetNotificationNativeText ()
        {
            // A null column never reaches the platform as null, because the getter below already
            // turns null into an empty string and the extra coalesce repeats that.
            return app_notification_message ?? string.Empty;
        }

        string INotificationTemplate.GetNotificationNativeTitle ()
        {
            return app_notification_title ?? string.Empty;
        }

        bool INotificationTemplate.IsNotificationHighPriority ()
        {
            // Any nonzero value means high priority here, while IsCancelled accepts only exactly
            // 1.
            return app_notification_is_high_priority != 0;
        }

        public string GetHash ()
        {
            // The input joins title, message and both formatted times with no separator, and only
            // the first 12 characters of the SHA256 result are kept, so Substring throws if that
            // result is ever shorter than 12.
            var hash = Wrapper.Get<ICryptographyService> ().SHA256 (app_notification_title + app_notification_message +
                app_notification_time_start.FormatInternational () + app_notification_time_stop.FormatInternational ()).Substring (0, 12);

            // Putting the id first keeps two rows with identical text and times apart, e.g. id 42
            // gives "42_" followed by the 12 hash characters.
            return string.Format ("{0}_{1}", id, hash);
        }

        private string _getFilePath (string what)
        {
            var directory = Path.Combine (_wrapper.Get<IStoragePathService> ().GetInternalAppDirectory (), "notifications");

            // CreateDirectory does nothing when the directory already exists, so every path
            // lookup, including the read-only checks, makes sure the folder is there.
            Directory.CreateDirectory (directory);

            var hash = GetHash ();

            // The suffix tells the two markers apart, e.g. "42_<hash>.displayed" and
            // "42_<hash>.seen" in the same folder.
            return Path.Combine (directory, hash + "." + what);
        }

        public string GetDisplayedFilePath ()
        {
            return _getFilePath ("displayed");
        }

        public string GetSeenFilePath ()
        {
            return _getFilePath ("seen");
        }

        public bool IsCancelled ()
        {
            // Only the value 1 counts as cancelled, and any other nonzero value reads as not
            // cancelled.
            return app_notification_is_cancelled == 1;
        }

        public bool IsDisplayed ()
        {
            // Only the marker file is checked; the time_displayed and machine_names_displayed
            // columns play no part in this answer.
            return File.Exists (GetDisplayedFilePath ());
        }

        public bool IsSeen ()
        {
            return File.Exists (GetSeenFilePath ());
        }

        public void ReportDisplayed ()
        {
            var filePath = GetDisplayedFilePath ();
            // Overwrites any earlier marker, and its existence is what IsDisplayed reports; the
            // JSON content is not read back by this class.
            File.WriteAllText (filePath, this.ToJson (false));

            var machineName = HardwareDetails.MachineName;
            // A short-keyed anonymous object carrying the row id, this machine's name and the
            // current time, serialized into the log line below.
            var unifiedTable = new
            {
                sal = "app",
                tab = "AppNotification",
                key = id.ToString (),
                mac = machineName,
                tim = UnixTimestamp.Now.FormatInternational ()
            };

            // Only logs the event, so the displayed-time and machine-name columns of the row stay
            // unchanged.
            Log.State ("Write: " + unifiedTable.ToJson (true));
        }

        public void ReportSeen ()
        {
            var filePath = GetSeenFilePath ();
            // Same steps as ReportDisplayed but with the ".seen" marker, which IsSeen then finds.
            File.WriteAllText (filePath, this.ToJson (false));

            var machineName = HardwareDetails.MachineName;
            var unifiedTable = new
            {
                sal = "app",
                tab = "AppNotification",
                key = id.ToString (),
                mac = machineName,
                tim = UnixTimestamp.Now.FormatInternational ()
            };

            Log.State ("Write: " + unifiedTable.ToJson (true));
        }

        /// <summary>
        /// Hands the caller's creation parameters straight to the base model.
        /// </summary>
        public AppNotificationModel (ModelParameters parameters)
            : base (parameters)
        {
        }

        /// <summary>
        /// Builds an empty model in CreateNewModel mode; being private, it is reachable only from
        /// inside this class or by reflection.
        /// </summary>
        private AppNotificationModel ()
            : base (new ModelParameters { Mode = ModelCreationMode.CreateNewModel })
        {
        }

        /// <summary>
        /// Json.NET calls this with server_id and id first, so the base model exists in
        /// MaterializeFromJSON mode before the remaining properties are assigned through their
        /// setters.
        /// </summary>
        [JsonConstructor]
        private AppNotificationModel ([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id)
            : base (new ModelParameters {Mode = ModelCreationMode.MaterializeFromJSON, server_id = server_id, id = id})
        {
        }

        [ColumnAttribute ("app_notification_category")]
        [JsonProperty ("app_notification_category")]
        public string app_notification_category
        {
            // String getters give an empty string for a missing value, but setters store whatever
            // is passed, null included.
            get => GetPropertyValue<string> () ?? string.Empty;
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_color")]
        [JsonProperty ("app_notification_color")]
        public string app_notification_color
        {
            get => GetPropertyValue<string> () ?? string.Empty;
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_group")]
        [JsonProperty ("app_notification_group")]
        public string app_notification_group
        {
            get => GetPropertyValue<string> () ?? string.Empty;
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_icon_color")]
        [JsonProperty ("app_notification_icon_color")]
        public string app_notification_icon_color
        {
            get => GetPropertyValue<string> () ?? string.Empty;
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_is_cancelled")]
        [JsonProperty ("app_notification_is_cancelled")]
        [JsonConverter (typeof (UnsignedIntConverter))]
        public uint app_notification_is_cancelled
        {
            // Flags are stored as uint and read and written through UnsignedIntConverter, with 0
            // meaning off.
            get => GetPropertyValue<uint> ();
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_is_group_summary")]
        [JsonProperty ("app_notification_is_group_summary")]
        [JsonConverter (typeof (UnsignedIntConverter))]
        public uint app_notification_is_group_summary
        {
            get => GetPropertyValue<uint> ();
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_is_high_priority")]
        [JsonProperty ("app_notification_is_high_priority")]
        [JsonConverter (typeof (UnsignedIntConverter))]
        public uint app_notification_is_high_priority
        {
            get => GetPropertyValue<uint> ();
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_is_ongoing")]
        [JsonProperty ("app_notification_is_ongoing")]
        [JsonConverter (typeof (UnsignedIntConverter))]
        public uint app_notification_is_ongoing
        {
            get => GetPropertyValue<uint> ();
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_machine_names_displayed")]
        [JsonProperty ("app_notification_machine_names_displayed")]
        public string app_notification_machine_names_displayed
        {
            get => GetPropertyValue<string> () ?? string.Empty;
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_machine_names_seen")]
        [JsonProperty ("app_notification_machine_names_seen")]
        public string app_notification_machine_names_seen
        {
            get => GetPropertyValue<string> () ?? string.Empty;
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_message")]
        [JsonProperty ("app_notification_message")]
        public string app_notification_message
        {
            get => GetPropertyValue<string> () ?? string.Empty;
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_secrecy")]
        [JsonProperty ("app_notification_secrecy")]
        [JsonConverter (typeof (UnsignedIntConverter))]
        public uint app_notification_secrecy
        {
            get => GetPropertyValue<uint> ();
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_time_displayed")]
        [JsonProperty ("app_notification_time_displayed")]
        [JsonConverter (typeof (UnixTimestampWrittenOutConverter))]
        public UnixTimestamp app_notification_time_displayed
        {
            // Timestamps go through UnixTimestampWrittenOutConverter when the model is serialized.
            get => GetPropertyValue<UnixTimestamp> ();
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_time_seen")]
        [JsonProperty ("app_notification_time_seen")]
        [JsonConverter (typeof (UnixTimestampWrittenOutConverter))]
        public UnixTimestamp app_notification_time_seen
        {
            get => GetPropertyValue<UnixTimestamp> ();
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_time_start")]
        [JsonProperty ("app_notification_time_start")]
        [JsonConverter (typeof (UnixTimestampWrittenOutConverter))]
        public UnixTimestamp app_notification_time_start
        {
            // Start and stop times feed GetHash, so moving the window renames both marker files.
            get => GetPropertyValue<UnixTimestamp> ();
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_time_stop")]
        [JsonProperty ("app_notification_time_stop")]
        [JsonConverter (typeof (UnixTimestampWrittenOutConverter))]
        public UnixTimestamp app_notification_time_stop
        {
            get => GetPropertyValue<UnixTimestamp> ();
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_title")]
        [JsonProperty ("app_notification_title")]
        public string app_notification_title
        {
            // The title feeds GetHash as well, so changing it also makes the notification show as
            // unseen.
            get => GetPropertyValue<string> () ?? string.Empty;
            set => SetPropertyValue (value);
        }

        [ColumnAttribute ("app_notification_user_id")]
        [JsonProperty ("app_notification_user_id")]
        [Indexed]
        public RowIdentifier app_notification_user_id
        {
            get => GetPropertyValue<RowIdentifier> ();
            set => SetPropertyValue (value);
        }

        public UserModel GetUser ()
        {
            var users = GetRelated<UserModel> (app_notification_user_id);

            // The null-conditional covers a null result from GetRelated, and with several matches
            // only the first is returned, or null when there are none.
            return users?.FirstOrDefault ();
        }
    }
}
