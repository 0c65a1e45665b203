/*
 * Maps one request comment row to typed properties that read and write a base-class value store
 * through fixed numeric keys. The three relation getters turn the stored foreign-key columns into
 * related models by taking the first result of GetRelated. GetHeaderCellText looks up the
 * comment's user and formats it together with the creation time. The explicit IFormCommentModel
 * members route form code to the comment text and header text.
 */
using System;
using Newtonsoft.Json;
using System.Linq;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;



namespace ALVITIA.Models
{
	[TableAttribute("request_comment")]
	public sealed class RequestCommentModel : Model<RequestCommentTable>
		, IFormCommentModel // Model, inline entity
	{
		public RequestCommentModel( ModelParameters parameters ) : base( parameters ) { }
		/// <summary>
		/// JSON.NET uses this parameterless path; it builds the base in Clean mode with no server
		/// or row id.
		/// </summary>
		private RequestCommentModel() : base( new ModelParameters { Mode = ModelCreationMode.Clean } ) { } // For JSON.NET

		/// <summary>
		/// JSON.NET passes server_id and id from the JSON here so the base starts in FromJSON mode
		/// with its identity. JSON.NET then fills the other properties through their setters.
		/// </summary>
		[JsonConstructor]
		private RequestCommentModel (
			[JsonProperty] ServerIdentifier server_id,
			[JsonProperty] RowIdentifier id
		) : base( new ModelParameters {
			Mode = ModelCreationMode.FromJSON,
			server_id = server_id,
			id = id
		} ) { }

		public RequestIssueModel GetRequestIssue() {
			// Returns null when GetRelated returns null or yields nothing. Any extra matches past
			// the first are ignored.
			return this.GetRelated<RequestIssueModel>( request_comment_request_issue_id )?.FirstOrDefault();
		}

		public UserModel GetUser() {
			return this.GetRelated<UserModel>( request_comment_user_id )?.FirstOrDefault();
		}

		public RequestFieldModel GetRequestField() {
			return this.GetRelated<RequestFieldModel>( request_comment_request_field_id )?.FirstOrDefault();
		}

		[Column( "request_comment_request_field_id" )]
		[JsonProperty( "request_comment_request_field_id" )]
		public RowIdentifier request_comment_request_field_id
		{
			// The getter and setter must pass the same key, or a stored value would not read back.
			get { return GetPropertyValue<RowIdentifier>( 5229886311750912420L ); }
			set { SetPropertyValue<RowIdentifier>( 5229886311750912420L, value ); }
		}

		[Column( "request_comment_request_issue_id" )]
		[JsonProperty( "request_comment_request_issue_id" )]
		public RowIdentifier request_comment_request_issue_id
		{
			get { return GetPropertyValue<RowIdentifier>( 1739785439462567683L ); }
			set { SetPropertyValue<RowIdentifier>( 1739785439462567683L, value ); }
		}

		[Column( "request_comment_text" )]
		[JsonProperty( "request_comment_text" )]
		public String request_comment_text
		{
			// A null stored value reads as an empty string, so this getter never returns null.
			get { return GetPropertyValue<String>( 1710506304329886364L ) ?? string.Empty; }
			set { SetPropertyValue<String>( 1710506304329886364L, value ); }
		}

		[Column( "request_comment_time_created" )]
		[JsonProperty( "request_comment_time_created" )]
		[JsonConverter( typeof( UnixTimestampWrittenOutConverter ) )]
		public UnixTimestamp request_comment_time_created
		{
			get { return GetPropertyValue<UnixTimestamp>( -1436561233631768149L ); }
			set { SetPropertyValue<UnixTimestamp>( -1436561233631768149L, value ); }
		}

		[Column( "request_comment_time_modified" )]
		[JsonProperty( "request_comment_time_modified" )]
		[JsonConverter( typeof( UnixTimestampWrittenOutConverter ) )]
		public UnixTimestamp request_comment_time_modified
		{
			get { return GetPropertyValue<UnixTimestamp>( 2994637527919926841L ); }
			set { SetPropertyValue<UnixTimestamp>( 2994637527919926841L, value ); }
		}

		[Column( "request_comment_user_id" )]
		[JsonProperty( "request_comment_user_id" )]
		public RowIdentifier request_comment_user_id
		{
			get { return GetPropertyValue<RowIdentifier>( 5856860006343680354L ); }
			set { SetPropertyValue<RowIdentifier>( 5856860006343680354L, value ); }
		}

		public string GetHeaderCellText()
		{
			// Resolves the service and fetches the user again on each call, scoped to this model's
			// server_id.
			UserService userService = Wrapper.Get<UserService>();
			UserModel user = userService.GetById( server_id, request_comment_user_id );
			// Line one is the user in LONG format; line two is the creation time in local time.
			// They are joined by a single "\n", giving a two-line header cell.
			string line1 = userService.FormatUser( user, "", UserFormatType.LONG );
			string line2 = request_comment_time_created.FormatLocal("");
			
			return line1 + "\n" + line2;
		}

		/// <summary>
		/// Read-only through the interface, so form code can show the text but cannot change it.
		/// </summary>
		string IFormCommentModel.comment_text { get => request_comment_text; }

		string IFormCommentModel.GetHeaderCellText() => GetHeaderCellText();		
	}
}
