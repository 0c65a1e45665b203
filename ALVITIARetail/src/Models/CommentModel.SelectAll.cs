using System.Runtime.CompilerServices;
using ALVITIA.Framework;

namespace ALVITIA.Models
{
	public sealed partial class CommentModel
	{
		/// <summary>
		/// The comments matching an SQL condition (the text after the table: WHERE ..., ORDER BY
		/// ...) with its ? placeholders taken from args, read from the latest wrapper's database.
		/// The condition names the columns as IComment does: entity_table, entity_id, date.
		/// </summary>
		public static async IAsyncEnumerable<CommentModel> SelectAll(string sql_where, params object[] args)
		{
			var wrapper = Wrappers.LatestInstance;
			var rows = await Task.Run(() => Database.Of(wrapper).GetPersistentConnection()
				.Query<CommentModel>("SELECT * FROM (SELECT *, comment_entity_table AS entity_table, comment_entity_id AS entity_id,"
					+ " COALESCE(NULLIF(comment_time_created, 0), ctime) AS date FROM \"comment\") " + sql_where, args));
			foreach (var row in rows)
			{
				yield return row;
			}
		}
	}
}
