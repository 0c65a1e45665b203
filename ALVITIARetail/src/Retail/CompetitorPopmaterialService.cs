/*
 * Reads popmaterial rows whose in_app equals 1 and builds title pick lists for one competitor type
 * and one popmaterial type. GetListCompetitorPopmaterialTitle first fills a dictionary with the
 * list service's fixed entries. It then adds every distinct title that DistinctValuesTitle reads
 * from recent rows, so the list holds both the fixed choices and titles entered earlier.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard.Attributes;

namespace ALVITIA.Retail
{
	public sealed class CompetitorPopmaterialService : AbstractService<CompetitorPopmaterialModel>
	{
		protected override DatabaseQuery<CompetitorPopmaterialModel> _getSelect() => base._getSelect()
			.Where(row => row.in_app == 1U);

		/// <summary>
		/// Both loops assign by key instead of adding, so a database title whose key equals a fixed
		/// entry's key replaces that entry's value rather than throwing.
		/// </summary>
		public IReadOnlyDictionary<OptionKey, string> GetListCompetitorPopmaterialTitle(ListTypeCompetitorPopmaterialModel type_competitor_popmaterial, ListTypeCompetitorModel type_competitor)
		{
			var dict = new Dictionary<OptionKey, string>();
			foreach (var item in Wrapper.Get<ListService>().ListCompetitorSisInnovation)
			{
				dict[item.Key] = item.Value;
			}
			foreach (var item in DistinctValuesTitle(type_competitor_popmaterial, type_competitor))
			{
				dict[(OptionKey)item] = item;
			}
			return dict;
		}

		public static string[] DistinctValuesTitle(ListTypeCompetitorPopmaterialModel type_competitor_popmaterial, ListTypeCompetitorModel type_competitor)
		{
			var table_competitor_popmaterial = Tables.GetTableName(typeof(CompetitorPopmaterialModel));
			var table_competitor = Tables.GetTableName(typeof(CompetitorModel));
			// Reads only rows that join to competitors of the given type, have the given
			// popmaterial type and have an stime after now minus 90 days. Both ids are written
			// into the SQL text, and the cutoff is bound to the ? parameter. Results are trimmed
			// afterwards, so " Poster" and "Poster" both come back as "Poster"; null and blank
			// titles are dropped.
			return Database.Of(type_competitor.Wrapper).GetPersistentConnection().Query<JustOneColumn>(
				$"SELECT DISTINCT a.{nameof(CompetitorPopmaterialModel.competitor_popmaterial_title)} AS col1 FROM {table_competitor_popmaterial} AS a JOIN {table_competitor} AS b ON a.{nameof(CompetitorPopmaterialModel.competitor_popmaterial_competitor_id)} = b.{nameof(CompetitorModel.id)} WHERE b.{nameof(CompetitorModel.competitor_type_competitor_id)} = {type_competitor.id} AND a.{nameof(CompetitorPopmaterialModel.competitor_popmaterial_type_competitor_popmaterial_id)} = {type_competitor_popmaterial.id} AND a.{nameof(Model.stime)} > ?",
				UnixTimestamp.Now - TimeSpan.FromDays(90)
			)
			.Select(x => x.col1?.Trim())
			.Where(c => !string.IsNullOrEmpty(c))
			.ToArray();
		}

		/// <summary>
		/// Row shape for the single aliased column col1 that the query returns.
		/// </summary>
		public class JustOneColumn
		{
			[Column("col1")]
			public string? col1 { get; set; }
		}
	}
}
