/*
 * Maps a ticket_watcher row onto a typed model. Each column property reads and writes a base-class
 * value slot keyed by a fixed PropertyNameHash. The two id columns feed GetRelated to fetch the
 * linked ticket issue and user. The three constructors cover explicit parameters, an empty load,
 * and JSON deserialization with known server and row ids.
 */
using System.Linq;
using Newtonsoft.Json;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models {
	[Table("ticket_watcher")]
	public sealed class TicketWatcherModel : Model<TicketWatcherTable> {
		public TicketWatcherModel(ModelParameters parameters) : base(parameters) {}

		/// <summary>
		/// Builds the model in LoadEmpty mode with no other parameters set.
		/// </summary>
		private TicketWatcherModel() : base(new ModelParameters { Mode = ModelCreationMode.LoadEmpty }) {}

		[JsonConstructor]
		private TicketWatcherModel(
			[JsonProperty] ServerIdentifier server_id,
			[JsonProperty] RowIdentifier id
		) : base(new ModelParameters { Mode = ModelCreationMode.LoadWithKnownValues, server_id = server_id, id = id }) { }//constructor with json and id - NEEDED TO CREATE MODELS FROM JSON

		/// <summary>
		/// Looks up TicketIssueModel rows by the stored ticket issue id. Returns the first one, or
		/// null when GetRelated returns null or an empty sequence.
		/// </summary>
		public TicketIssueModel GetTicketIssue() {
			var relatedModels = base.GetRelated<TicketIssueModel>(ticket_watcher_ticket_issue_id);
			if (relatedModels == null) {
				return null;
			}
			return relatedModels.FirstOrDefault();
		}

		/// <summary>
		/// Same lookup as GetTicketIssue, but keyed by the user id column; null on a null or empty
		/// result.
		/// </summary>
		public UserModel GetUser() {
			var relatedModels = base.GetRelated<UserModel>(ticket_watcher_user_id);
			if (relatedModels == null) {
				return null;
			}
			return relatedModels.FirstOrDefault();
		}

		/// <summary>
		/// Stored as a uint rather than a bool, and written to JSON through UnsignedIntConverter.
		/// </summary>
		[Column("ticket_watcher_is_watching")]
		[JsonProperty("ticket_watcher_is_watching")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint ticket_watcher_is_watching {
			get {
				// Getter and setter must pass the same hash. The unchecked cast lets the negative
				// constant convert where the target type would otherwise reject it at compile
				// time.
				return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-9195518586843211227)));
			}
			set {
				SetPropertyValue<uint>(unchecked((PropertyNameHash)(-9195518586843211227)), value);
			}
		}

		[Column("ticket_watcher_ticket_issue_id")]
		[JsonProperty("ticket_watcher_ticket_issue_id")]
		public RowIdentifier ticket_watcher_ticket_issue_id {
			get {
				return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-513362083037155944)));
			}
			set {
				SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-513362083037155944)), value);
			}
		}

		/// <summary>
		/// Serialized to JSON through UnixTimestampWrittenOutConverter rather than the default
		/// converter.
		/// </summary>
		[Column("ticket_watcher_time_created")]
		[JsonProperty("ticket_watcher_time_created")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp ticket_watcher_time_created {
			get {
				return GetPropertyValue<UnixTimestamp>((PropertyNameHash)2068561414542928868);
			}
			set {
				SetPropertyValue<UnixTimestamp>((PropertyNameHash)2068561414542928868, value);
			}
		}

		[Column("ticket_watcher_user_id")]
		[JsonProperty("ticket_watcher_user_id")]
		public RowIdentifier ticket_watcher_user_id {
			get {
				return GetPropertyValue<RowIdentifier>((PropertyNameHash)204953427674296021);
			}
			set {
				SetPropertyValue<RowIdentifier>((PropertyNameHash)204953427674296021, value);
			}
		}
	}
}
