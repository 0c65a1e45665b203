/*
 * Holds one request_watcher row, which links a user to a request issue and carries a watching flag
 * and a creation time. Each column property reads and writes its value through the base Model's
 * GetPropertyValue and SetPropertyValue, keyed by a PropertyNameHash member. GetRequestIssue and
 * GetUser turn the stored foreign-key identifiers into related models through GetRelated.
 * RequestWatcherTable supplies the column-to-type mapping under the same TABLE_NAME.
 */
namespace ALVITIA.Models
{
    using ALVITIA.DatabaseSchema;
    using ALVITIA.Standard;
    using ALVITIA.Standard.Attributes;
	using ALVITIA.Standard.JsonConverters;
	using Newtonsoft.Json;
	using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// TABLE_NAME is also passed by RequestWatcherTable's constructor, so the attribute and the
    /// schema mapping always name the same table.
    /// </summary>
    [Table(RequestWatcherModel.TABLE_NAME)]
    public sealed class RequestWatcherModel : Model<RequestWatcherTable>
    {
//! Class:		RequestWatcherModel
		public const string TABLE_NAME = "request_watcher";

#region Public methods

        /// <summary>
        /// Resolves request_watcher_request_issue_id to its issue model. It returns null both when
        /// GetRelated gives null and when it gives an empty list, and if several models match, only
        /// the first is returned.
        /// </summary>
        public RequestIssueModel GetRequestIssue()
        {
//! Function: 	GetRequestIssue
            IReadOnlyList<RequestIssueModel> theRequestIssueModels = GetRelated<RequestIssueModel>(request_watcher_request_issue_id);
			
			if (null == theRequestIssueModels)
			{
				return null;
			}
			
			return theRequestIssueModels.FirstOrDefault();
        }
        /// <summary>
        /// Same lookup as GetRequestIssue, keyed by request_watcher_user_id instead.
        /// </summary>
        public UserModel GetUser()
        {
//! Function: 	GetUser
            IReadOnlyList<UserModel> theUserModels = GetRelated<UserModel>(request_watcher_user_id);
			
			if (null == theUserModels)
			{
				return null;
			}
			
			return theUserModels.FirstOrDefault();
        }

#endregion
#region Constructors

        RequestWatcherModel()
            : base(new ModelParameters { Mode = default(ModelCreationMode) })
		{ }

        public RequestWatcherModel(ModelParameters parameters)
            : base(parameters)
        { }

        /// <summary>
        /// Json.NET calls this private constructor with the server_id and id from the payload,
        /// which marks the model as FROM_COMMS_WITH_SERVER_ID. It then fills the remaining
        /// JsonProperty members through their setters.
        /// </summary>
        [JsonConstructor]
		RequestWatcherModel([JsonProperty] ServerIdentifier server_id,
							[JsonProperty] RowIdentifier id)
            : base(new ModelParameters { Mode = ModelCreationMode.FROM_COMMS_WITH_SERVER_ID, server_id = server_id, id = id })
        { }

#endregion
#region DB Properties

        /// <summary>
        /// The flag is a uint, and UnsignedIntConverter handles its JSON form.
        /// </summary>
        [Column("request_watcher_is_watching")]
        [JsonProperty("request_watcher_is_watching")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint request_watcher_is_watching
        {
            get { return GetPropertyValue<uint>(PropertyNameHash._8CF788DFF61E773A); }
            set { SetPropertyValue<uint>(PropertyNameHash._8CF788DFF61E773A, value); }
        }
        [Column("request_watcher_request_issue_id")]
        [JsonProperty("request_watcher_request_issue_id")]
        public RowIdentifier request_watcher_request_issue_id
        {
            get { return GetPropertyValue<RowIdentifier>(PropertyNameHash._4D055BA73EC8CD7A); }
            set { SetPropertyValue<RowIdentifier>(PropertyNameHash._4D055BA73EC8CD7A, value); }
        }
        [Column("request_watcher_time_created")]
        [JsonProperty("request_watcher_time_created")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp request_watcher_time_created
        {
            get { return GetPropertyValue<UnixTimestamp>(PropertyNameHash._2692081D7EA0C31D); }
            set { SetPropertyValue<UnixTimestamp>(PropertyNameHash._2692081D7EA0C31D, value); }
        }
        [Column("request_watcher_user_id")]
        [JsonProperty("request_watcher_user_id")]
        public RowIdentifier request_watcher_user_id
        {
            get { return GetPropertyValue<RowIdentifier>(PropertyNameHash._9217F87EBFD29B33); }
            set { SetPropertyValue<RowIdentifier>(PropertyNameHash._9217F87EBFD29B33, value); }
        }

#endregion
    }
}
