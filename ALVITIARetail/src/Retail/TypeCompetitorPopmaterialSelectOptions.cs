/*
 * Offers a one-step picker of popmaterial types, taken from the cached type list and limited to
 * rows with in_app == 1 on the given server. When the user picks a type from the list or from
 * search results, the code builds a new CompetitorPopmaterialModel for the shop and the
 * preselected competitor, stores the chosen type id on it and passes it to _handleResultAsync.
 * That method awaits the optional pre-callback, then awaits either the post-callback or, when
 * there is none, the default navigation to a CompetitorPopmaterialEditPage. The page class at the
 * end hosts these options under the competitor-appuser permission.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Models;

namespace ALVITIA.Retail
{


	public sealed class TypeCompetitorPopmaterialSelectOptions : SelectOptions<ListTypeCompetitorPopmaterialModel>
	{
		/// <summary>
		/// Shop that new rows are assigned to; its server_id also chooses the table instance each
		/// new row is created on.
		/// </summary>
		private readonly ShopModel _shop;
		private readonly CompetitorModel _competitor_preselected;
		/// <summary>
		/// When set, awaited before the post-callback or the navigation, with the same row.
		/// </summary>
		private readonly Func<CompetitorPopmaterialModel, Task> _pre_handle_result;
		/// <summary>
		/// When set, it replaces the default navigation completely, so no edit page opens.
		/// </summary>
		private readonly Func<CompetitorPopmaterialModel, Task> _post_handle_result;
		private readonly ServerIdentifier _server_id;

		/// <summary>
		/// The single state's name is also the key that FilterOptions switches on and that
		/// GetSelection reads from values.
		/// </summary>
		public override SelectState[] States => new[]
			{
				new SelectState("type_competitor_popmaterial", "#type_competitor_popmaterial".Translate())
			};

		
		/// <summary>
		/// Evaluated again on every access, so filtering, selection and search each read the cache
		/// as it is at that moment.
		/// </summary>
		private IEnumerable<ListTypeCompetitorPopmaterialModel> data => _wrapper.Get<ListTypeCompetitorPopmaterialService>().CachedDataUnfiltered.GetAll().Where(r => r.in_app == 1 && r.server_id == _server_id);

		public TypeCompetitorPopmaterialSelectOptions(IWindowContext window_context, ServerIdentifier server_id, ShopModel shop, CompetitorModel competitor_preselected, Func<CompetitorPopmaterialModel, Task> post_handle_result = null,
			Func<CompetitorPopmaterialModel, Task> pre_handle_result = null) : base(window_context) 
		{
			_server_id = server_id;
			_shop = shop;
			_competitor_preselected = competitor_preselected;
			_pre_handle_result = pre_handle_result;
			_post_handle_result = post_handle_result;
		}

		/// <summary>
		/// The steps run in sequence: the pre-callback finishes before the post-callback or the
		/// navigation starts.
		/// </summary>
		private async Task _handleResultAsync(CompetitorPopmaterialModel row)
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
				// Any CompetitorPopmaterialEditPage already in history is removed before the new
				// one is pushed.
				await _window_context.GetNavigation().DeleteFromHistoryAsync(typeof(CompetitorPopmaterialEditPage));

				// Rows with ids above OFFSET_QUEUE_ID_TRANSLATE open in Translate mode, and all
				// other rows open in Edit mode.
				if (row.id > Model.OFFSET_QUEUE_ID_TRANSLATE)
				{
					await _window_context.GetNavigation().NavigateToAsync(new CompetitorPopmaterialEditPage(_window_context, EditPageMode.Translate, row, false, true));
				}
				else
				{
					await _window_context.GetNavigation().NavigateToAsync(new CompetitorPopmaterialEditPage(_window_context, EditPageMode.Edit, row, false, true));
				}
			}
		}

		/// <summary>
		/// Only the known state produces options, sorted by Title. Any other state name gives an
		/// empty array.
		/// </summary>
		protected override ImmutableArray<Option> FilterOptions(SelectState state, Dictionary<string, string> values)
		{
			IEnumerable<Option> result;

			switch (state.Name)
			{
				case "type_competitor_popmaterial":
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
		/// values must contain the state key, because the Dictionary indexer throws
		/// KeyNotFoundException otherwise. Returns null when no row's id string matches.
		/// </summary>
		protected override ListTypeCompetitorPopmaterialModel GetSelection(Dictionary<string, string> values) =>
			data.FirstOrDefault(row => row.id.NullIfZero()?.ToString() == values["type_competitor_popmaterial"]);

		public override async Task HandleFinalModelSelectedAsync(ListTypeCompetitorPopmaterialModel type_competitor_popmaterial)
		{
			Log.Debug("OnResult: {0}", type_competitor_popmaterial);

			// The table instance comes from the shop's server_id and not from _server_id.
			var row = new CompetitorPopmaterialModel(TableInstance.Create(_wrapper, _shop.server_id));
			row.AssignToShop(_shop, _competitor_preselected);
			// A null selection leaves the type id at 0.
			row.competitor_popmaterial_type_competitor_popmaterial_id = type_competitor_popmaterial?.id ?? 0;

			await _handleResultAsync(row);
		}

		/// <summary>
		/// Input "Shelf, banner;" is lower-cased and split into ["shelf", "banner"], and empty
		/// pieces are dropped. Rows ranked 0 or below are left out, and the rest come highest
		/// ranking first. The LINQ chain is deferred, so data is read only when the caller
		/// enumerates the result.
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

		/// <summary>
		/// Failures while building the row, in the callbacks or in navigation are logged and shown
		/// in a message box. They are not passed back to the caller.
		/// </summary>
		public override async Task HandleSearchResultSelectedAsync(Option option)
		{
			try
			{
				var row = new CompetitorPopmaterialModel(TableInstance.Create(_wrapper, _shop.server_id));
				row.AssignToShop(_shop, _competitor_preselected);
				Log.Debug("OnResult: {0}", option);
				// option.Key is cast straight to RowIdentifier, so it must hold a row id produced
				// by ToOption.
				row.competitor_popmaterial_type_competitor_popmaterial_id = (RowIdentifier)option.Key;

				await _handleResultAsync(row);
			}
			catch (Exception e)
			{
				Log.Error(e);
				Dialogs.OpenMessageBox(_window_context, e);
			}
		}

		/// <summary>
		/// Short option for one row, with the type's image attached by its file guid.
		/// </summary>
		private Option ToOption(ListTypeCompetitorPopmaterialModel row)
		{
			var option = row.ToOptionShort();
			option.AddImageByGuid(_wrapper, row.type_competitor_popmaterial_file_guid, AssetsSyvonex.IMAGE_EMPTY);
			return option;
		}

		/// <summary>
		/// Builds one option titled by the group key, with the image guids of every row in the
		/// group.
		/// </summary>
		private Option ToOption(IGrouping<String, ListTypeCompetitorPopmaterialModel> grouping)
		{
			var option = Option.FromString(grouping.Key);
			option.AddImageByGuid(_wrapper, grouping.Select(row => row.type_competitor_popmaterial_file_guid).ToArray(), AssetsSyvonex.IMAGE_EMPTY);
			return (option);
		}

		/// <summary>
		/// Reuses the grouping's key option and adds the image guids of the group's rows to it.
		/// </summary>
		private Option ToOption(IGrouping<Option, ListTypeCompetitorPopmaterialModel> grouping)
		{
			var option = grouping.Key;
			option.AddImageByGuid(_wrapper, grouping.Select(row => row.type_competitor_popmaterial_file_guid), AssetsSyvonex.IMAGE_EMPTY);
			return (option);
		}
	}

	/// <summary>
	/// Page that hosts the options above and passes true to the SelectPage base.
	/// </summary>
	[DefaultPagePermissions("competitor-appuser")]
	public sealed class TypeCompetitorPopmaterialSelectPage : SelectPage<TypeCompetitorPopmaterialSelectOptions, ListTypeCompetitorPopmaterialModel>
	{
		public TypeCompetitorPopmaterialSelectPage(IWindowContext window_context, TypeCompetitorPopmaterialSelectOptions options) :
			base(window_context, options, true)
		{

		}
	}



}
