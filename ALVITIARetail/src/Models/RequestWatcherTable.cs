/*
 * Registers the request_watcher table for RequestWatcherModel, mapping each model column name to
 * its property's CLR type; the names must match the model's Column attributes.
 */
namespace ALVITIA.Models
{
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Standard;

    public sealed class RequestWatcherTable : Table
    {
		public RequestWatcherTable()
		    : base(RequestWatcherModel.TABLE_NAME, typeof(RequestWatcherModel))
		{
			AddMapping("request_watcher_is_watching", typeof(uint));
			AddMapping("request_watcher_request_issue_id", typeof(RowIdentifier));
			AddMapping("request_watcher_time_created", typeof(UnixTimestamp));
			AddMapping("request_watcher_user_id", typeof(RowIdentifier));
		}
    }
}
