using System.Runtime.CompilerServices;
using ALVITIA.Framework;

namespace ALVITIA.Models
{
	public sealed partial class CommentModel
	{
		/// <summary>
		/// The comments matching an SQL condition (the text after the table: WHERE ..., ORDER BY
		/// ...) with its ? placeholders taken from args, read from the latest wrapper's database.
		/// </summary>
		public static async IAsyncEnumerable<CommentModel> SelectAll(string sql_where, params object[] args)
		{
			var wrapper = Wrappers.LatestInstance;
			var rows = await Task.Run(() => Database.Of(wrapper).GetPersistentConnection()
				.Query<CommentModel>("SELECT * FROM \"comment\" " + sql_where, args));
			foreach (var row in rows)
			{
				yield return row;
			}
		}
	}
}
