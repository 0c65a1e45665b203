/*
 * Models a ticket_file row whose column values live in the base model's property store, keyed by
 * hash constants, and are exposed as typed properties. The Get* methods resolve the issue, action,
 * field and user that the row's id columns point to. Explicit interface members let file-handling
 * code treat the row as a generic file. Local paths are derived from ticket_file_file_guid, the
 * comment and user map onto ticket_file_text and ticket_file_user_id, and the queued path and
 * thumbnails are always null. TicketFileTable registers the same columns with their types.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Models
{
	[Table("ticket_file")]
	public sealed class TicketFileModel : Model<TicketFileTable>, IFormFileModel
	{
		public TicketFileModel(ModelParameters parameters) : base(parameters)
		{
		}

		/// <summary>
		/// Creates an empty model in Blank mode, without setting server_id or id.
		/// </summary>
		private TicketFileModel() : base(new ModelParameters { Mode = ModelCreationMode.Blank })
		{
		}
		/// <summary>
		/// Json.NET uses this constructor when deserializing. Only server_id and id are passed in,
		/// in JsonSource mode, and the other JSON properties are then assigned through the setters
		/// below.
		/// </summary>
		[JsonConstructor]
		private TicketFileModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
		{
			Mode = ModelCreationMode.JsonSource,
			server_id = server_id,
			id = id
		})
		{
		}

		/// <summary>
		/// Resolves ticket_file_ticket_issue_id to its model. It returns null both when GetRelated
		/// gives null and when it gives no rows, and only the first of several rows; the other Get*
		/// methods follow the same pattern.
		/// </summary>
		public TicketIssueModel GetTicketIssue()
		{
			var result = GetRelated<TicketIssueModel>(ticket_file_ticket_issue_id);
			if (result == null)
			{
				return null;
			}

			return result.FirstOrDefault();
		}

		public TicketActionModel GetTicketAction()
		{
			var result = GetRelated<TicketActionModel>(ticket_file_ticket_action_id);
			if (result == null)
			{
				return null;
			}

			return result.FirstOrDefault();
		}

		public TicketFieldModel GetTicketField()
		{
			var result = GetRelated<TicketFieldModel>(ticket_file_ticket_field_id);
			if (result == null)
			{
				return null;
			}

			return result.FirstOrDefault();
		}

		public UserModel GetUser()
		{
			var result = GetRelated<UserModel>(ticket_file_user_id);
			if (result == null)
			{
				return null;
			}

			return result.FirstOrDefault();
		}
		/// <summary>
		/// String columns fall back to string.Empty when no value is stored, so callers never see
		/// null here. The getter and setter share one hash key.
		/// </summary>
		[Column("ticket_file_file_guid")]
		[JsonProperty("ticket_file_file_guid")]
		public string ticket_file_file_guid
		{
			get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-7135300434071454190L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-7135300434071454190L)), value); }
		}
		[Column("ticket_file_text")]
		[JsonProperty("ticket_file_text")]
		public string ticket_file_text
		{
			get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-2302119992978296893L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-2302119992978296893L)), value); }
		}
		[Column("ticket_file_ticket_action_id")]
		[JsonProperty("ticket_file_ticket_action_id")]
		public RowIdentifier ticket_file_ticket_action_id
		{
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)9036901410291937667L); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash)9036901410291937667L, value); }
		}
		[Column("ticket_file_ticket_field_id")]
		[JsonProperty("ticket_file_ticket_field_id")]
		public RowIdentifier ticket_file_ticket_field_id
		{
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)4400270313187290098L); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash)4400270313187290098L, value); }
		}
		[Column("ticket_file_ticket_issue_id")]
		[JsonProperty("ticket_file_ticket_issue_id")]
		public RowIdentifier ticket_file_ticket_issue_id
		{
			get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-7048182104943504814L))); }
			set { SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-7048182104943504814L)), value); }
		}
		/// <summary>
		/// Serialized through UnixTimestampWrittenOutConverter rather than default JSON handling.
		/// </summary>
		[Column("ticket_file_time_created")]
		[JsonProperty("ticket_file_time_created")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp ticket_file_time_created
		{
			get { return GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-5243870045256517502L))); }
			set { SetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-5243870045256517502L)), value); }
		}
		[Column("ticket_file_user_id")]
		[JsonProperty("ticket_file_user_id")]
		public RowIdentifier ticket_file_user_id
		{
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)8290341178035068544L); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash)8290341178035068544L, value); }
		}

		/// <summary>
		/// Both this member and _local_file_path_by_guid build the same full path from the file
		/// guid through FilePathHelper, typed with FileModel. Assignments are ignored, so the path
		/// changes only through ticket_file_file_guid.
		/// </summary>
		string IFileModel.local_file_path
		{
			get
			{
				return _wrapper.Get<FilePathHelper>().FullPath_Guid<FileModel>(ticket_file_file_guid);
			}
			set
			{ }
		}

		string IFileModel._local_file_path_by_guid
		{
			get
			{
				return _wrapper.Get<FilePathHelper>().FullPath_Guid<FileModel>(ticket_file_file_guid);
			}
			set
			{ }
		}

		/// <summary>
		/// Always null, and setting it has no effect.
		/// </summary>
		string IFileModel._local_file_path_queued
		{
			get
			{
				return null;
			}
			set
			{ }
		}

		/// <summary>
		/// Reads and writes pass straight through to ticket_file_text, so both names always show
		/// the same value.
		/// </summary>
		string IFileModel.comment
		{
			get { return ticket_file_text; }
			set { ticket_file_text = value; }
		}

		RowIdentifier IFileModel.user_id
		{
			get { return ticket_file_user_id; }
			set { ticket_file_user_id = value; }
		}

		/// <summary>
		/// Both thumbnail members return null and discard writes.
		/// </summary>
		string IFileModel.thumbnail_base64
		{
			get { return null; }
			set { }
		}

		string IFileModel.thumbnail_gzip_base64
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// Forwards to the public GetUser, so the interface gets the same null-when-missing result.
		/// </summary>
		UserModel IFileModel.GetUser()
		{
			return GetUser();
		}
	}
	
	/// <summary>
	/// Registers each ticket_file column with the same name and type as the matching
	/// TicketFileModel property.
	/// </summary>
	public sealed class TicketFileTable : Table
	{
		public TicketFileTable() : base("ticket_file", typeof(TicketFileModel))
		{
			AddMapping("ticket_file_file_guid", typeof(string));
			AddMapping("ticket_file_text", typeof(string));
			AddMapping("ticket_file_ticket_action_id", typeof(RowIdentifier));
			AddMapping("ticket_file_ticket_field_id", typeof(RowIdentifier));
			AddMapping("ticket_file_ticket_issue_id", typeof(RowIdentifier));
			AddMapping("ticket_file_time_created", typeof(UnixTimestamp));
			AddMapping("ticket_file_user_id", typeof(RowIdentifier));
		}
	}

}
