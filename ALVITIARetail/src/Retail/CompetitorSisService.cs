/*
 * Builds pick lists for one competitor type from the free-text fields of CompetitorSis records:
 * current campaign, innovation, pros and cons. Each GetList method takes the list service's fixed
 * entries where one exists, then adds the distinct values entered in the last 90 days.
 * DistinctValues fetches those values with one shared SQL query that takes the column name as its
 * parameter. The in_app filter in _getSelect applies to the service's query builder, not to the
 * raw SQL in DistinctValues.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard.Attributes;

namespace ALVITIA.Retail
{
	public sealed class CompetitorSisService : AbstractService<CompetitorSisModel>
	{
		protected override DatabaseQuery<CompetitorSisModel> _getSelect() => base._getSelect()
			.Where(row => row.in_app == 1U);

		/// <summary>
		/// This list has no fixed entries, so it holds only values found in the database. Values
		/// that differ only by surrounding spaces collapse to one key after trimming.
		/// </summary>
		public IReadOnlyDictionary<OptionKey, string> GetListCompetitorSisCurrentCampaign(ListTypeCompetitorModel type_competitor)
		{
			var dict = new Dictionary<OptionKey, string>();
			foreach (var item in DistinctValuesCurrentCampaign(type_competitor))
			{
				dict[(OptionKey)item] = item;
			}
			return dict;
		}

		/// <summary>
		/// Fixed innovation entries go in first, so a database value with the same key overwrites
		/// the fixed label.
		/// </summary>
		public IReadOnlyDictionary<OptionKey, string> GetListCompetitorSisInnovation(ListTypeCompetitorModel type_competitor)
		{
			var dict = new Dictionary<OptionKey, string>();
			foreach (var item in Wrapper.Get<ListService>().ListCompetitorSisInnovation)
			{
				dict[item.Key] = item.Value;
			}
			foreach (var item in DistinctValuesInnovation(type_competitor))
			{
				dict[(OptionKey)item] = item;
			}
			return dict;
		}

		public IReadOnlyDictionary<OptionKey, string> GetListCompetitorSisPros(ListTypeCompetitorModel type_competitor)
		{
			var dict = new Dictionary<OptionKey, string>();
			foreach (var item in Wrapper.Get<ListService>().ListCompetitorSisPros)
			{
				dict[item.Key] = item.Value;
			}
			foreach (var item in DistinctValuesPros(type_competitor))
			{
				dict[(OptionKey)item] = item;
			}
			return dict;
		}

		public IReadOnlyDictionary<OptionKey, string> GetListCompetitorSisCons(ListTypeCompetitorModel type_competitor)
		{
			var dict = new Dictionary<OptionKey, string>();
			foreach (var item in Wrapper.Get<ListService>().ListCompetitorSisCons)
			{
				dict[item.Key] = item.Value;
			}
			foreach (var item in DistinctValuesCons(type_competitor))
			{
				dict[(OptionKey)item] = item;
			}
			return dict;
		}

		/// <summary>
		/// Each wrapper passes a column name taken with nameof, which keeps the names written into
		/// the SQL text tied to model properties.
		/// </summary>
		public static string[] DistinctValuesCurrentCampaign(ListTypeCompetitorModel type_competitor) => DistinctValues(nameof(CompetitorSisModel.competitor_sis_current_campaign), type_competitor);
		public static string[] DistinctValuesInnovation(ListTypeCompetitorModel type_competitor) => DistinctValues(nameof(CompetitorSisModel.competitor_sis_innovation), type_competitor);
		public static string[] DistinctValuesPros(ListTypeCompetitorModel type_competitor) => DistinctValues(nameof(CompetitorSisModel.competitor_sis_pros), type_competitor);
		public static string[] DistinctValuesCons(ListTypeCompetitorModel type_competitor) => DistinctValues(nameof(CompetitorSisModel.competitor_sis_cons), type_competitor);

		/// <summary>
		/// A null competitor type returns an empty array before any database access. Example: with
		/// columnName competitor_sis_pros and type id 7, the query selects the distinct pros of
		/// records whose competitor has type 7 and whose stime is after now minus 90 days. The
		/// results are then trimmed and blank ones removed.
		/// </summary>
		public static string[] DistinctValues(string columnName, ListTypeCompetitorModel type_competitor)
		{
			if (type_competitor is null)
			{
				return Array.Empty<string>();
			}
			var table_competitor_sis = Tables.GetTableName(typeof(CompetitorSisModel));
			var table_competitor = Tables.GetTableName(typeof(CompetitorModel));
			return Database.Of(type_competitor.Wrapper).GetPersistentConnection().Query<JustOneColumn>(
				$"SELECT DISTINCT a.{columnName} AS col1 FROM {table_competitor_sis} AS a JOIN {table_competitor} AS b ON a.{nameof(CompetitorSisModel.competitor_sis_competitor_id)} = b.{nameof(CompetitorModel.id)} WHERE b.{nameof(CompetitorModel.competitor_type_competitor_id)} = {type_competitor.id} AND a.{nameof(Model.stime)} > ?",
				UnixTimestamp.Now - TimeSpan.FromDays(90)
			)
			.Select(x => x.col1?.Trim())
			.Where(c => !string.IsNullOrEmpty(c))
			.ToArray();
		}

		public class JustOneColumn
		{
			[Column("col1")]
			public string? col1 { get; set; }
		}
	}
}
