/*
 * Registers the request_comment table's six columns and their value types, and binds the table to
 * RequestCommentModel.
 */
using System;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;



namespace ALVITIA.Models
{
	public sealed class RequestCommentTable : Table
	{
		public RequestCommentTable() : base( "request_comment", typeof( RequestCommentModel ) )
		{
			// These names must match the Column attributes on RequestCommentModel, and each type
			// must match the property's type.
			AddMapping( "request_comment_request_field_id", typeof( RowIdentifier ) );
			AddMapping( "request_comment_request_issue_id", typeof( RowIdentifier ) );
			AddMapping( "request_comment_text", typeof( String ) );
			AddMapping( "request_comment_time_created", typeof( UnixTimestamp ) );
			AddMapping( "request_comment_time_modified", typeof( UnixTimestamp ) );
			AddMapping( "request_comment_user_id", typeof( RowIdentifier ) );
		}
	}
}
