/*
 * Offers a one-step picker of postool types, taken from the cached type list and limited to rows
 * with in_app == 1 on the given server. The user can pick a type from the list or from search
 * results. Either way, the code first looks for an existing CompetitorPostoolModel for the same
 * competitor, shop and type, and creates and assigns a new one only when the lookup returns null.
 * The row is then stamped with the type id and passed to _handleResultAsync. That method awaits
 * the optional pre-callback, then awaits either the post-callback or the default navigation to a
 * CompetitorPostoolEditPage, in Translate or Edit mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Models;

namespace ALVITIA.Retail
{


	public sealed class TypeCompetitorPostoolSelectOptions : SelectOptions<ListTypeCompetitorPostoolModel>
	{
		/// <summary>
		/// Shop used in both the lookup filter and the assignment of new rows. Its server_id
		/// chooses the table instance for a new row.
		/// </summary>
		private readonly ShopModel _shop;
		private readonly CompetitorModel _competitor_preselected;
		private readonly Func<CompetitorPostoolModel, Task> _pre_handle_result;
		/// <summary>
		/// When set, no edit page is opened, and the caller decides what happens with the row.
		/// </summary>
		private readonly Func<CompetitorPostoolModel, Task> _post_handle_result;
		private readonly ServerIdentifier _server_id;

		public override SelectState[] States => new[]
			{
				new SelectState("type_competitor_postool", "#type_competitor_postool".Translate())
			};

		
		/// <summary>
		/// Computed again on every access from the unfiltered cache, keeping only in_app == 1 rows
		/// of _server_id.
		/// </summary>
		private IEnumerable<ListTypeCompetitorPostoolModel> data => _wrapper.Get<ListTypeCompetitorPostoolService>().CachedDataUnfiltered.GetAll().Where(r => r.in_app == 1 && r.server_id == _server_id);

		public TypeCompetitorPostoolSelectOptions(IWindowContext window_context, ServerIdentifier server_id, ShopModel shop, CompetitorModel competitor_preselected, Func<CompetitorPostoolModel, Task> post_handle_result = null,
			Func<CompetitorPostoolModel, Task> pre_handle_result = null) : base(window_context) 
		{
			_server_id = server_id;
			_shop = shop;
			_competitor_preselected = competitor_preselected;
			_pre_handle_result = pre_handle_result;
			_post_handle_result = post_handle_result;
		}

		/// <summary>
		/// A row found by lookup keeps its own id, so an existing record can open in Translate mode
		/// when its id is above OFFSET_QUEUE_ID_TRANSLATE.
		/// </summary>
		private async Task _handleResultAsync(CompetitorPostoolModel row)
		{
			if (_pre_handle_result != null)
			{
				await _pre_handle_result(row);
			}

			if (_post_handle_result != null)
			{
				await _post_handle_result(row);
			}
			else
			{
				// The previous CompetitorPostoolEditPage is taken out of history before the new
				// one is pushed.
				await _window_context.GetNavigation().DeleteFromHistoryAsync(typeof(CompetitorPostoolEditPage));

				if (row.id > Model.OFFSET_QUEUE_ID_TRANSLATE)
				{
					await _window_context.GetNavigation().NavigateToAsync(new CompetitorPostoolEditPage(_window_context, EditPageMode.Translate, row, false, true));
				}
				else
				{
					await _window_context.GetNavigation().NavigateToAsync(new CompetitorPostoolEditPage(_window_context, EditPageMode.Edit, row, false, true));
				}
			}
		}

		/// <summary>
		/// Lists every visible type sorted by Title for the one known state, and nothing for any
		/// other state.
		/// </summary>
		protected override ImmutableArray<Option> FilterOptions(SelectState state, Dictionary<string, string> values)
		{
			IEnumerable<Option> result;

			switch (state.Name)
			{
				case "type_competitor_postool":
					Log.Debug("FilterOptions: {0}", values.ToJson());
					result = data.Select(ToOption).OrderBy(o => o.Title);
					break;

				default:
					result = Enumerable.Empty<Option>();
					break;
			}
			return result.ToImmutableArray();
		}

		/// <summary>
		/// Finds the cached row whose id string equals the value stored under the state key, or
		/// returns null.
		/// </summary>
		protected override ListTypeCompetitorPostoolModel GetSelection(Dictionary<string, string> values) =>
			data.FirstOrDefault(row => row.id.NullIfZero()?.ToString() == values["type_competitor_postool"]);

		public override async Task HandleFinalModelSelectedAsync(ListTypeCompetitorPostoolModel type_competitor_postool)
		{
			Log.Debug("OnResult: {0}", type_competitor_postool);

			// Looks up by competitor, shop and type. For example, competitor 5, shop 12 and type 3
			// reuse an existing row with those three ids, so the edit page opens that record
			// instead of a second one for the same combination.
			var row = Wrapper.Get<CompetitorPostoolService>().GetRow<CompetitorPostoolModel>(query => query
				.Where(s => s.competitor_postool_competitor_id == _competitor_preselected.id)
				.Where(s => s.competitor_postool_shop_id == _shop.id)
				.Where(s => s.competitor_postool_type_competitor_postool_id == type_competitor_postool.id));
			// No match, so a fresh row is created and tied to the shop and competitor.
			if (row == null)
			{
				row = new CompetitorPostoolModel(TableInstance.Create(_wrapper, _shop.server_id));
				row.AssignToShop(_shop, _competitor_preselected);
			}
			// A null selection sets the type id to 0. On a reused row it rewrites the id the
			// lookup already matched.
			row.competitor_postool_type_competitor_postool_id = type_competitor_postool?.id ?? 0;

			await _handleResultAsync(row);
		}

		/// <summary>
		/// The search text is split on spaces, commas and semicolons, and blank pieces are dropped.
		/// Only rows with a positive SearchRanking are kept, ordered highest first.
		/// </summary>
		public override Task<IEnumerable<Option>> Search(string search_text)
		{
			var search_terms = search_text.ToLowerInvariant().Split(new[] { ' ', ',', ';' }).Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
			var search_options = GetSearchOptions();
			return Task.FromResult(
				data.Select(row =>
				{
					var ranking = row.SearchRanking(search_terms, search_options);
					if (ranking <= 0) return null;
					return new { row, ranking };
				})
				.Where(x => x != null)
				.OrderByDescending(x => x.ranking)
				.Select(x => ToOption(x.row)));
		}

		public override async Task HandleSearchResultSelectedAsync(Option option)
		{
			// Exceptions from the cast, the lookup or _handleResultAsync are not caught here.
			var type_competitor_postool_id = (RowIdentifier)option.Key;
			var row = Wrapper.Get<CompetitorPostoolService>().GetRow<CompetitorPostoolModel>(query => query
				.Where(s => s.competitor_postool_competitor_id == _competitor_preselected.id)
				.Where(s => s.competitor_postool_shop_id == _shop.id)
				.Where(s => s.competitor_postool_type_competitor_postool_id == type_competitor_postool_id));
			// Same lookup-or-create rule as for a list selection, using the search option's key as
			// the type id.
			if (row == null)
			{
				row = new CompetitorPostoolModel(TableInstance.Create(_wrapper, _shop.server_id));
				row.AssignToShop(_shop, _competitor_preselected);
			}
			row.competitor_postool_type_competitor_postool_id = type_competitor_postool_id;

			await _handleResultAsync(row);
		}

		/// <summary>
		/// Builds the short option for a type row and attaches its image by file guid.
		/// </summary>
		private Option ToOption(ListTypeCompetitorPostoolModel row)
		{
			var option = row.ToOptionShort();
			option.AddImageByGuid(_wrapper, row.type_competitor_postool_file_guid, AssetsSyvonex.IMAGE_EMPTY);
			return option;
		}

		/// <summary>
		/// Option titled by a string group key, carrying the image guids of all rows in the group.
		/// </summary>
		private Option ToOption(IGrouping<String, ListTypeCompetitorPostoolModel> grouping)
		{
			var option = Option.FromString(grouping.Key);
			option.AddImageByGuid(_wrapper, grouping.Select(row => row.type_competitor_postool_file_guid).ToArray(), AssetsSyvonex.IMAGE_EMPTY);
			return (option);
		}

		/// <summary>
		/// Adds the group's image guids to the key option itself and returns that same option.
		/// </summary>
		private Option ToOption(IGrouping<Option, ListTypeCompetitorPostoolModel> grouping)
		{
			var option = grouping.Key;
			option.AddImageByGuid(_wrapper, grouping.Select(row => row.type_competitor_postool_file_guid), AssetsSyvonex.IMAGE_EMPTY);
			return (option);
		}
	}

	/// <summary>
	/// Hosts the postool options under the competitor-appuser permission and passes true to the
	/// SelectPage base.
	/// </summary>
	[DefaultPagePermissions("competitor-appuser")]
	public sealed class TypeCompetitorPostoolSelectPage : SelectPage<TypeCompetitorPostoolSelectOptions, ListTypeCompetitorPostoolModel>
	{
		public TypeCompetitorPostoolSelectPage(IWindowContext window_context, TypeCompetitorPostoolSelectOptions options) :
			base(window_context, options, true)
		{

		}
	}



}
