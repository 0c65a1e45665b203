/*
 * Represents a stored file row as a model backed by the file table. Each column property reads and
 * writes its value through GetPropertyValue and SetPropertyValue with a fixed numeric key, and
 * string getters turn a missing value into an empty string. HandleQueued first checks the queued
 * JSON text and queue file path. Only if the JSON contains the thumbnail placeholder does it pass
 * this model, its local_file_path and the queue file path to a QueueFileHandler obtained for the
 * model's server_id. Thumbnail data travels as plain JSON properties outside the keyed column
 * storage, and GetUser resolves user_id to a related UserModel.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.Forms;

namespace ALVITIA.Models
{
    [Table("file")]
    public sealed class FileModel
        : ALVITIA.DatabaseSchema.Model<FileTable>, IFileModel
    {
        #region Overrides of Model
        /// <summary>
        /// Both event values are checked first, so a missing JSON text or queue path is logged as
        /// Fatal with the current stack trace before any file handling starts.
        /// </summary>
        public override void HandleQueued(ModelQueuedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Json))
            {
                Log.Fatal($"Assertion failed: JSON cannot be null. {Environment.StackTrace}");
            }

            if (string.IsNullOrEmpty(e.FullPathOfJson))
            {
                Log.Fatal($"Assertion failed: Path to queue file cannot be null. {Environment.StackTrace}");
            }

            // we want to upload the actual file and attach it to our server request
            // (editFileContent)
            //
            if ((e.Json ?? string.Empty).Contains(QueueBaseFileHandler<FileModel>.THUMBNAIL_PLACEHOLDER))
            {
                // The handler is fetched with an empty window context built on _wrapper and this
                // model's server_id, and it receives local_file_path, which names the file to
                // attach to the server request.
                QueueFileHandler
                    .Get(WindowContext.GetEmpty(_wrapper), server_id)
                    .HandleQueued(this, local_file_path, e.FullPathOfJson);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the model from caller-supplied parameters, which can carry a Mode and the
        /// server_id and id.
        /// </summary>
        public FileModel(ModelParameters parameters)
            : base(parameters)
        {
        }

        /// <summary>
        /// Creates a model in ServerNew mode with no identifiers; being private, it can only be
        /// reached from inside this class or through reflection.
        /// </summary>
        private FileModel()
            : base(new ModelParameters
            {
                Mode = ModelCreationMode.ServerNew
            })
        {
        }

        #endregion


        /// <summary>
        /// Json.NET calls this while deserializing: server_id and id from the JSON form the
        /// identity of a ServerObject-mode model, and the remaining JSON properties are then
        /// assigned through their setters.
        /// </summary>
        [JsonConstructor]
        private FileModel(
            [JsonProperty] ServerIdentifier server_id,
            [JsonProperty] RowIdentifier id)

                : base(new ModelParameters
                {
                    Mode = ModelCreationMode.ServerObject,
                    server_id = server_id,
                    id = id
                })
        { }

        public UserModel GetUser()
        {
            // Returns the first related user, or null when GetRelated returns null or an empty
            // result, so callers must handle a missing user.
            var user = base.GetRelated<UserModel>(user_id);
            return user?.FirstOrDefault();
        }

        [Column("_local_file_path_by_guid")]
        [JsonProperty("_local_file_path_by_guid")]
        public string _local_file_path_by_guid
        {
            // Getter and setter must pass the same numeric key, or a read would not return what
            // was written. A null stored string reads back as an empty string, so an unset column
            // never appears as null.
            get => GetPropertyValue<string>(4643575587859209563) ?? string.Empty;
            set => SetPropertyValue<string>(4643575587859209563, value);
        }

        [Column("_local_file_path_queued")]
        [JsonProperty("_local_file_path_queued")]
        public string _local_file_path_queued
        {
            get => GetPropertyValue<string>(6473152756790582437) ?? string.Empty;
            set => SetPropertyValue<string>(6473152756790582437, value);
        }

        [Column("file_base")]
        [JsonProperty("file_base")]
        [Indexed]
        public string file_base
        {
            get => GetPropertyValue<string>(-3528658604043400160) ?? string.Empty;
            set => SetPropertyValue<string>(-3528658604043400160, value);
        }

        [Column("file_comment")]
        [JsonProperty("file_comment")]
        public string file_comment
        {
            get => GetPropertyValue<string>(5417584038938783237) ?? string.Empty;
            set => SetPropertyValue<string>(5417584038938783237, value);
        }

        /// <summary>
        /// Explicit IFileModel member that forwards to file_comment, so both names share one stored
        /// value.
        /// </summary>
        string IFileModel.comment
        {
            get => file_comment;
            set => file_comment = value;
        }

        [Column("file_group")]
        [JsonProperty("file_group")]
        [Indexed]
        public string file_group
        {
            get => GetPropertyValue<string>(-5606097858995582922) ?? string.Empty;
            set => SetPropertyValue<string>(-5606097858995582922, value);
        }

        [Column("file_mime")]
        [JsonProperty("file_mime")]
        public string file_mime
        {
            get => GetPropertyValue<string>(8475391194362499463) ?? string.Empty;
            set => SetPropertyValue<string>(8475391194362499463, value);
        }

        [Column("file_name")]
        [JsonProperty("file_name")]
        public string file_name
        {
            get => GetPropertyValue<string>(5310302084603583548) ?? string.Empty;
            set => SetPropertyValue<string>(5310302084603583548, value);
        }

        [Column("file_param_1")]
        [JsonProperty("file_param_1")]
        [Indexed]
        public string file_param_1
        {
            get => GetPropertyValue<string>(3083942055329740273) ?? string.Empty;
            set => SetPropertyValue<string>(3083942055329740273, value);
        }

        [Column("file_param_2")]
        [JsonProperty("file_param_2")]
        public string file_param_2
        {
            get => GetPropertyValue<string>(7332765923882824221) ?? string.Empty;
            set => SetPropertyValue<string>(7332765923882824221, value);
        }

        [Column("file_param_3")]
        [JsonProperty("file_param_3")]
        [Indexed]
        [JsonConverter(typeof(NullableLongConverter))]
        public long? file_param_3
        {
            // Unlike the string columns, the nullable long columns return null when unset, and
            // NullableLongConverter handles their JSON form.
            get => GetPropertyValue<long?>(-6418016085124209714);
            set => SetPropertyValue<long?>(-6418016085124209714, value);
        }

        [Column("file_param_4")]
        [JsonProperty("file_param_4")]
        [JsonConverter(typeof(NullableLongConverter))]
        public long? file_param_4
        {
            get => GetPropertyValue<long?>(4126499652447163538);
            set => SetPropertyValue<long?>(4126499652447163538, value);
        }

        [Column("file_size")]
        [JsonProperty("file_size")]
        [JsonConverter(typeof(NullableLongConverter))]
        public long? file_size
        {
            get => GetPropertyValue<long?>(4595004293439453729);
            set => SetPropertyValue<long?>(4595004293439453729, value);
        }

        [Column("file_suffix")]
        [JsonProperty("file_suffix")]
        public string file_suffix
        {
            get => GetPropertyValue<string>(571338950368325502) ?? string.Empty;
            set => SetPropertyValue<string>(571338950368325502, value);
        }

        [Column("local_file_path")]
        [JsonProperty("local_file_path")]
        public string local_file_path
        {
            get => GetPropertyValue<string>(-6629999073523477502) ?? string.Empty;
            set => SetPropertyValue<string>(-6629999073523477502, value);
        }

        [Column("user_id")]
        [JsonProperty("user_id")]
        public RowIdentifier user_id
        {
            // user_id has no null fallback; GetUser uses it to look up the owning UserModel.
            get => GetPropertyValue<RowIdentifier>(4697893641688686072);
            set => SetPropertyValue<RowIdentifier>(4697893641688686072, value);
        }

        /// <summary>
        /// The thumbnail properties are plain auto-properties with no Column attribute and no
        /// property key, so they take part in JSON but not in the keyed column storage.
        /// </summary>
        [JsonProperty("thumbnail_base64")]
        public string thumbnail_base64 { get; set; }
        string IFileModel.thumbnail_base64
        {
            get => thumbnail_base64;
            set => thumbnail_base64 = value;
        }

        [JsonProperty("thumbnail_gzip_base64")]
        public string thumbnail_gzip_base64 { get; set; }

        /// <summary>
        /// Both thumbnail forms reach IFileModel by forwarding to the public auto-properties.
        /// </summary>
        string IFileModel.thumbnail_gzip_base64
        {
            get => thumbnail_gzip_base64;
            set => thumbnail_gzip_base64 = value;
        }

    }
}
