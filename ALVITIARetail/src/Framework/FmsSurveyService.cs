/*
 * Limits survey queries to running surveys and collects those visible in a shop. _getSelect keeps
 * rows with status 1 whose start is not after now and whose end is not before now. Queries built
 * on it, such as GetByShopAsync's, see only those rows. GetByShopAsync then filters by list type
 * and visibility.
 */
namespace ALVITIA.Framework
{
	using System;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.Threading.Tasks;
	using ALVITIA.DatabaseQueries;
	using ALVITIA.Models;



	public sealed class FmsSurveyService : AbstractService<FmsSurveyModel>
	{

		protected override DatabaseQuery<FmsSurveyModel> _getSelect()
		{
			return base._getSelect().Where(row => row.fms_survey_status == 1u &&
				row.fms_survey_time_start <= UnixTimestamp.Now && row.fms_survey_time_end >= UnixTimestamp.Now);
		}

		public async Task<IReadOnlyList<FmsSurveyModel>> GetByShopAsync(ShopModel shop, FmsListTypeSurveyModel fms_list_type_survey, bool diagnostics_enabled)
		{
			var list = new List<FmsSurveyModel>();

			foreach (var fms_survey in _getSelect().ExecuteQuery())
			{

				if (fms_list_type_survey != null && fms_survey.fms_type_survey_id != fms_list_type_survey.id)
					continue;

				// With diagnostics on, every survey of the list type is added whatever its
				// visibility, with the check's diagnostics attached.
				if (diagnostics_enabled)
				{
					var diagnostics = new FmsSurveyDiagnostics();
					await fms_survey.IsVisibleAsync(shop, diagnostics);
					fms_survey.Diagnostics = diagnostics;
					list.Add(fms_survey);
				}
				else
				{
					if (await fms_survey.IsVisibleAsync(shop, null))
						list.Add(fms_survey);
				}

			}

			return list;
		}

	}

}
