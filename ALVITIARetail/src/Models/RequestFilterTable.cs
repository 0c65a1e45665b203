/*
 * Maps the request_filter table to RequestFilterModel, registering its four columns with their CLR
 * types for the schema layer.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;

namespace ALVITIA.Models
{
	public sealed class RequestFilterTable : Table
	{
		public RequestFilterTable() :base( "request_filter", typeof( RequestFilterModel))
		{
			AddMapping("request_filter_code", typeof(string));
			AddMapping("request_filter_name", typeof(string));
			AddMapping("request_filter_request_type_issue_id", typeof(RowIdentifier));
			AddMapping("request_filter_title", typeof(string));
		}
	}
}
