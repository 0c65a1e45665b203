/*
 * Describes the request_file table for the schema layer. The constructor names the table, ties it
 * to RequestFileModel and registers each column with its CLR type, matching the model's Column
 * attributes.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using System;

namespace ALVITIA.Models
{
	public sealed class RequestFileTable : Table
	{
		public RequestFileTable() :base( "request_file", typeof( RequestFileModel))
		{
			AddMapping("request_file_file_guid", typeof(String));
			AddMapping("request_file_request_action_id", typeof(RowIdentifier));
			AddMapping("request_file_request_field_id", typeof(RowIdentifier));
			AddMapping("request_file_request_issue_id", typeof(RowIdentifier));
			AddMapping("request_file_text", typeof(String));
			AddMapping("request_file_time_created", typeof(UnixTimestamp));
			AddMapping("request_file_user_id", typeof(RowIdentifier));
		}
	}
}
