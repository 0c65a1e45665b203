/*
 * Queries survey action rows. GetByAsync hands the database filters (survey, users, shop,
 * completion) and the in-memory filters (list type, visibility) to _getByAsync. It then applies
 * the pending and today filters and its own sort. GetLastCompletedTimestamp gives the save time of
 * the latest completed action for one survey, user and shop.
 */
namespace ALVITIA.Framework
{
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Threading.Tasks;
	using ALVITIA.DatabaseQueries;
	using ALVITIA.DataSources;
	using ALVITIA.Models;
	using Standard;



	public sealed class FmsSurveyActionService : AbstractService<FmsSurveyActionModel>
	{
		
		/// <summary>
		/// Each filter applies only when its argument is given; with none, all actions are
		/// returned, newest stime first. pending_only keeps the actions the server has not sent
		/// back yet (no stime); within_work_day those saved today; order_by_index 1 sorts by the
		/// save time instead of stime.
		/// </summary>
		public async Task<IReadOnlyList<FmsSurveyActionModel>> GetByAsync(FmsSurveyModel fms_survey = null, EquatableDictionary<ServerIdentifier, RowIdentifier> user_ids = default(EquatableDictionary<ServerIdentifier, RowIdentifier>), ShopModel shop = null, int? fms_survey_action_is_completed = null, FmsListTypeSurveyModel fms_list_type_survey = null, bool only_visible = false, bool pending_only = false, int order_by_index = 0, bool within_work_day = false)
		{
			// _getByAsync already sorts by stime, but the Sort below orders the result again, so
			// order_by_index alone decides the final order.
			var result_ordered = await _getByAsync(fms_survey, user_ids, shop, fms_survey_action_is_completed, fms_list_type_survey, only_visible);
			// Read once in local time; an action counts as today when the local date of its save
			// time matches, so one saved at 23:59 yesterday is dropped.
			var today = DateTime.Now.Date;
			return result_ordered
				.Where(fsa => !pending_only || fsa.stime.IsNull())
				.Where(fsa => !within_work_day || fsa.fms_survey_action_time_save.LocalDate == today)
				.Sort(SortOrder.Descending, fsa => order_by_index == 1 ? fsa.fms_survey_action_time_save.UnixTimeSeconds : fsa.stime.UnixTimeSeconds)
				.ToImmutableArray();
		}

		private async Task<IReadOnlyList<FmsSurveyActionModel>> _getByAsync(FmsSurveyModel fms_survey, EquatableDictionary<ServerIdentifier, RowIdentifier> user_ids, ShopModel shop, int? fms_survey_action_is_completed, FmsListTypeSurveyModel fms_list_type_survey, bool only_visible)
		{
			var q = _getSelect();
			// Each filter argument that is given adds one Where; null or default arguments add
			// none.
			if (fms_survey != null) q = q.Where(fsa => fsa.fms_survey_id == fms_survey.id);
			// QueryPlanner turns the user id dictionary into SQL text over the user_id column,
			// which is then embedded as a raw condition.
			if (user_ids != default(EquatableDictionary<ServerIdentifier, RowIdentifier>))
			{
				var sql = QueryPlanner.SqlForeachOr(user_ids, nameof(FmsSurveyActionModel.user_id));
				q = q.Where(_ => QueryPlanner.Sql(sql));
			}
			// The expression captures a local copy of shop.id rather than the shop object.
			if (shop != null) { var shop_id = shop.id; q = q.Where(fsa => fsa.shop_id == shop_id); }
			if (fms_survey_action_is_completed.HasValue) q = q.Where(fsa => fsa.fms_survey_action_is_completed == fms_survey_action_is_completed.Value);

			// The database query runs here. The list-type and visibility filters below work on the
			// loaded rows because they need each action's survey.
			var result = q.ExecuteQuery();

			// The survey is looked up per action and its type id is compared with the list type's
			// id.
			if (fms_list_type_survey != null)
				result = ((IEnumerable<FmsSurveyActionModel>)result)
					.Where(fms_survey_action => fms_survey_action.GetFmsSurvey()?.fms_type_survey_id == fms_list_type_survey.id).ToImmutableArray();

			if (only_visible)
			{
				// Visibility is checked against the same shop argument, which may be null; actions
				// with no survey are kept.
				result = (await result.Where(async fms_survey_action =>
				{
					var survey = fms_survey_action.GetFmsSurvey();
					return survey == null ? true : await survey.IsVisibleAsync(shop, null);
				})).ToImmutableArray();
			}
							
			return result.Sort(SortOrder.Descending, fsa => fsa.stime).ToImmutableArray();
		}

		/// <summary>
		/// Latest completed action by highest id for this survey, user and shop; Epoch if there is none.
		/// </summary>
		public UnixTimestamp GetLastCompletedTimestamp(FmsSurveyModel fms_survey, RowIdentifier user_id, RowIdentifier shop_id)
		{
			// Any nonzero completion flag counts as completed, and the highest id, not the latest
			// save time, picks the row; fms_survey must not be null since its id is read.
			var fsa = GetBy(fsa => fsa.fms_survey_id == fms_survey.id && fsa.user_id == user_id && fsa.shop_id == shop_id && fsa.fms_survey_action_is_completed != 0).Sort(SortOrder.Descending, fsa => fsa.id).FirstOrDefault();
			return fsa?.fms_survey_action_time_save ?? UnixTimestamp.Epoch;
		}

	}
}
