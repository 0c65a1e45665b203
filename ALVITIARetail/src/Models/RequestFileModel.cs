/*
 * Represents one row of the request_file table: a file attached to a request, stored by a GUID,
 * with text, a creation time and links to an issue, action, field and user. Each column is a
 * property read and written through the base Model's GetPropertyValue and SetPropertyValue. Each
 * Get* method resolves one of those row links through GetRelated. The explicit IFormFileModel
 * members let shared form-file code use this row, mapping comment and user_id to its own columns
 * and deriving the local path from the GUID.
 */
using Newtonsoft.Json;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using static ALVITIA.Retail.RuleFunctions;
using System;
using System.Linq;

namespace ALVITIA.Models
{
    [Table("request_file")]
    public sealed class RequestFileModel : Model<RequestFileTable>, IFormFileModel
    {
        public RequestFileModel(ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// Newtonsoft.Json uses this when deserializing; only server_id and id are read here, and
        /// the model is built in Load mode from them.
        /// </summary>
        [JsonConstructor]
        private RequestFileModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
        {
            Mode = ModelCreationMode.Load,
            server_id = server_id,
            id = id
        })
        {

        }

        private RequestFileModel() : base(new ModelParameters { Mode = ModelCreationMode.Create }) { }

        public RequestIssueModel GetRequestIssue()
        {
            // A null from GetRelated is passed on; otherwise the first related issue is returned,
            // or null when the sequence is empty. The other Get* methods follow the same pattern.
            var result = GetRelated<RequestIssueModel>( request_file_request_issue_id);
            if (result == null)
                return null;
            return result.FirstOrDefault();
        }

        public RequestActionModel GetRequestAction()
        {
            var result = GetRelated<RequestActionModel>( request_file_request_action_id);
            if (result == null)
                return null;
            return result.FirstOrDefault();
        }

        public RequestFieldModel GetRequestField()
        {
            var result = GetRelated<RequestFieldModel>( request_file_request_field_id);
            if (result == null)
                return null;
            return result.FirstOrDefault();
        }

        public UserModel GetUser()
        {
            var result = GetRelated<UserModel>( request_file_user_id);
            if (result == null)
                return null;
            return result.FirstOrDefault();
        }

		#region properties

		[Column("request_file_file_guid")]
		[JsonProperty("request_file_file_guid")]
		public String request_file_file_guid
		{
			// Coalescing to an empty string means callers never see null, even for a row whose
			// GUID is unset; request_file_text does the same.
			get => GetPropertyValue<String>() ?? String.Empty;
			set => SetPropertyValue(value);
		}
		[Column("request_file_request_action_id")]
		[JsonProperty("request_file_request_action_id")]
		public RowIdentifier request_file_request_action_id
		{
			get => GetPropertyValue<RowIdentifier>();
			set => SetPropertyValue(value);
		}
		[Column("request_file_request_field_id")]
		[JsonProperty("request_file_request_field_id")]
		public RowIdentifier request_file_request_field_id
		{
			get => GetPropertyValue<RowIdentifier>();
			set => SetPropertyValue(value);
		}
		[Column("request_file_request_issue_id")]
		[JsonProperty("request_file_request_issue_id")]
		public RowIdentifier request_file_request_issue_id
		{
			get => GetPropertyValue<RowIdentifier>();
			set => SetPropertyValue(value);
		}
		[Column("request_file_text")]
		[JsonProperty("request_file_text")]
		public String request_file_text
		{
			get => GetPropertyValue<String>() ?? String.Empty;
			set => SetPropertyValue(value);
		}
		/// <summary>
		/// The JSON form of the creation time is produced by UnixTimestampWrittenOutConverter
		/// rather than the serializer's default handling.
		/// </summary>
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		[Column("request_file_time_created")]
		[JsonProperty("request_file_time_created")]
		public UnixTimestamp request_file_time_created
		{
			get => GetPropertyValue<UnixTimestamp>();
			set => SetPropertyValue(value);
		}
		[Column("request_file_user_id")]
		[JsonProperty("request_file_user_id")]
		public RowIdentifier request_file_user_id
		{
			get => GetPropertyValue<RowIdentifier>();
			set => SetPropertyValue(value);
		}

		#endregion properties

        #region IFormFileModel
        /// <summary>
        /// Both path members resolve the GUID through FilePathHelper with FileModel as the type
        /// argument, so the path is computed on every read. Their setters are empty, so assignments
        /// through the interface are dropped.
        /// </summary>
        String IFileModel.local_file_path { get => _wrapper.Get<FilePathHelper>().FullPath_Guid<FileModel>( request_file_file_guid); set { } }
        String IFileModel._local_file_path_by_guid { get => _wrapper.Get<FilePathHelper>().FullPath_Guid<FileModel>( request_file_file_guid); set { } }
        String IFileModel._local_file_path_queued { get => null; set { } }
        /// <summary>
        /// Unlike the paths, comment and user_id write through to the real columns, so setting them
        /// through the interface changes the row.
        /// </summary>
        String IFileModel.comment { get => request_file_text; set => request_file_text = value; }
        RowIdentifier IFileModel.user_id { get => request_file_user_id; set => request_file_user_id = value; }
        /// <summary>
        /// Thumbnails are not stored for these rows; both thumbnail members return null and ignore
        /// writes, as does the queued path.
        /// </summary>
        String IFileModel.thumbnail_base64 { get => null; set { } }
        String IFileModel.thumbnail_gzip_base64 { get => null; set { } }
        UserModel IFileModel.GetUser() => GetUser();
        #endregion

    } // class RequestFileModel
} // namespace ALVITIA.Models
