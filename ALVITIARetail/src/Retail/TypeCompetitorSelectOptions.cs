/*
 * Drives a one-step picker of competitor types for a shop and, once a type is chosen, opens the
 * matching competitor record. Options come from the cached competitor type list, filtered to
 * in_app rows of one server, and are either listed by title or ranked by a text search. Both
 * selection paths look up the competitor for the shop and type, and create a new one assigned to
 * the shop and department when none exists. They then pass it to _handleResultAsync, which runs
 * the caller's callbacks or navigates to the edit page.
 */
using System.Collections.Immutable;
using ALVITIA.DatabaseSchema;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	public sealed class TypeCompetitorSelectOptions : SelectOptions<ListTypeCompetitorModel>
	{
		/// <summary>
		/// Supplies the shop id used to find an existing competitor and the server id for new ones.
		/// </summary>
		readonly ShopModel _shop;
		/// <summary>
		/// Used only when assigning a newly created competitor to the shop.
		/// </summary>
		readonly ShopDepartmentModel _shop_department;
		/// <summary>
		/// Limits the offered competitor types to rows of this server.
		/// </summary>
		readonly ServerIdentifier _server_id;
		/// <summary>
		/// Optional callbacks; any of them may be null, and each is checked before use.
		/// </summary>
		readonly Func<CompetitorModel, Task> _pre_handle_result;
		readonly Func<CompetitorModel, Task> _post_handle_result;
		readonly Func<CompetitorModel, Task> _handle_new_model_saved;

		public override SelectState[] States => new[] {
			new SelectState("type_competitor", "#type_competitor".Translate()),
		};

		/// <summary>
		/// Single list query
		/// </summary>
		IEnumerable<ListTypeCompetitorModel> data => _wrapper.Get<ListTypeCompetitorService>().CachedDataUnfiltered.GetAll().Where(r => r.in_app == 1U && r.server_id == _server_id);

		/// <param name="handle_new_model_saved">Called when a new model is saved</param>
		/// <param name="pre_handle_result">Called before handling the result</param>
		public TypeCompetitorSelectOptions(IWindowContext window_context, ServerIdentifier server_id, ShopModel shop, ShopDepartmentModel shop_department, Func<CompetitorModel, Task>? post_handle_result = null, Func<CompetitorModel, Task>? pre_handle_result = null, Func<CompetitorModel, Task>? handle_new_model_saved = null)
			: base(window_context)
		{
			_server_id = server_id;
			_shop = shop;
			_shop_department = shop_department;

			_pre_handle_result = pre_handle_result;
			_post_handle_result = post_handle_result;
			_handle_new_model_saved = handle_new_model_saved;
		}

		/// <summary>
		/// The pre callback runs first when set. A set post callback replaces navigation entirely.
		/// Otherwise any CompetitorEditPage in history is removed before a new one is pushed. The
		/// new page opens in CreateNew mode when the id is above Model.OFFSET_QUEUE_ID_TRANSLATE
		/// and in EditExisting mode otherwise.
		/// </summary>
		async Task _handleResultAsync(CompetitorModel row)
		{
			if (_pre_handle_result != null)
				await _pre_handle_result(row);

			if (_post_handle_result != null)
			{
				await _post_handle_result(row);
				return;
			}
			else
			{
				await _window_context.GetNavigation().DeleteFromHistoryAsync(typeof(CompetitorEditPage));

				if (row.id > Model.OFFSET_QUEUE_ID_TRANSLATE)
				{
					await _window_context.GetNavigation().NavigateToAsync(new CompetitorEditPage(_window_context, EditPageMode.CreateNew, row, is_stack_item: true) { SavedCommand = (AsyncCommand<EditPageSavedEventArgs<object>>)new Command<EditPageSavedEventArgs<object>>(e =>
					{
						// The returned task is not awaited, so the save command does not wait for
						// the callback.
						if (e.SavedRow is CompetitorModel saved_row)
							_handle_new_model_saved?.Invoke(saved_row);
					})
					});
				}
				else
				{
					await _window_context.GetNavigation().NavigateToAsync(new CompetitorEditPage(_window_context, EditPageMode.EditExisting, row, is_stack_item: true) { SavedCommand = (AsyncCommand<EditPageSavedEventArgs<object>>)new Command<EditPageSavedEventArgs<object>>(e =>
					{
						if (e.SavedRow is CompetitorModel saved_row)
							_handle_new_model_saved?.Invoke(saved_row);
					})
					});
				}
			}
		}

		/// <summary>
		/// Only the type_competitor state, the single one listed in States, produces options, and
		/// they are sorted by title. Any other state name yields an empty array.
		/// </summary>
		protected override ImmutableArray<Option> FilterOptions(SelectState state, Dictionary<string, string> values)
		{
			IEnumerable<Option> options;

			if (state.Name == "type_competitor")
			{
				Log.Debug("FilterOptions: {0}", values.ToJson());
				options = data.Select(ToOption).OrderBy(o => o.Title);
			}
			else
			{
				options = Enumerable.Empty<Option>();
			}

			return options.ToImmutableArray();
		}

		/// <summary>
		/// Compares the stored selection string with each type id as a string. An id of zero
		/// becomes null and so never equals a non-null stored value. Reading values throws if the
		/// type_competitor key is absent.
		/// </summary>
		protected override ListTypeCompetitorModel? GetSelection(Dictionary<string, string> values) => data.FirstOrDefault(row => row.id.NullIfZero()?.ToString() == values["type_competitor"]);

		public override async Task HandleFinalModelSelectedAsync(ListTypeCompetitorModel type_competitor)
		{
			Log.Debug("OnResult: {0}", type_competitor);

			// The lookup uses shop and type only, so an existing competitor is reused even when it
			// was assigned to another department of the same shop.
			var row = _wrapper.Get<CompetitorService>().GetRow<CompetitorModel>(query => query
			.Where(s => s.competitor_shop_id == _shop.id)
			.Where(s => s.competitor_type_competitor_id == type_competitor.id)
			);

			if (row == null)
			{
				// The new competitor is created on the shop's server rather than on _server_id.
				row = new CompetitorModel(TableInstance.Create(_wrapper, _shop.server_id));
				row.AssignToShop(_shop, _shop_department);
				row.competitor_type_competitor_id = type_competitor.id;
			}

			await _handleResultAsync(row);
		}

		public override Task<IEnumerable<Option>> Search(string search_text)
		{
			// Example: "Foo, bar;" becomes ["foo", "bar"]; empty pieces left by repeated or
			// trailing separators are dropped.
			var search_terms = search_text.ToLowerInvariant().Split(' ', ',', ';').Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
			var search_options = GetSearchOptions();

			// Rows ranked 0 or below are excluded, and the rest are listed best match first.
			return Task.FromResult(data
				.Select(row => new
				{
					row,
					ranking = row.SearchRanking(search_terms, search_options)
				})
				.Where(x => x.ranking > 0)
				.OrderByDescending(x => x.ranking)
				.Select(x => ToOption(x.row))
			);
		}

		public override async Task HandleSearchResultSelectedAsync(Option option)
		{
			// The option key is cast back to a competitor type id; the lookup and creation that
			// follow mirror HandleFinalModelSelectedAsync.
			var type_competitor_id = (RowIdentifier)option.Key;
			var row = _wrapper.Get<CompetitorService>().GetRow<CompetitorModel>(query => query
			.Where(s => s.competitor_shop_id == _shop.id)
			.Where(s => s.competitor_type_competitor_id == type_competitor_id)
			);
			if (row == null)
			{
				row = new CompetitorModel(TableInstance.Create(_wrapper, _shop.server_id));
				row.AssignToShop(_shop, _shop_department);
				row.competitor_type_competitor_id = type_competitor_id;
			}

			await _handleResultAsync(row);
		}

		/// <summary>
		/// Builds the short option for one type and attaches its image by file guid, falling back
		/// to AssetsSyvonex.IMAGE_EMPTY.
		/// </summary>
		Option ToOption(ListTypeCompetitorModel row)
		{
			var option = row.ToOptionShort();
			OptionExtensions.AddImageByGuid<FileModel>(
				_wrapper,
				option,
				row.type_competitor_file_guid,
				AssetsSyvonex.IMAGE_EMPTY
				);

			return option;
		}

		/// <summary>
		/// Builds one option titled by the group key and passes every member's file guid for its
		/// image.
		/// </summary>
		Option ToOption(IGrouping<string, ListTypeCompetitorModel> grouping)
		{
			var option = Option.FromString(grouping.Key);
			OptionExtensions.AddImageByGuid<FileModel>(
				_wrapper,
				option,
				grouping.Select(row => row.type_competitor_file_guid).ToArray(),
				AssetsSyvonex.IMAGE_EMPTY
				);

			return option;
		}

		/// <summary>
		/// Reuses the group's key option itself, so the image is attached to that existing Option
		/// instance.
		/// </summary>
		Option ToOption(IGrouping<Option, ListTypeCompetitorModel> grouping)
		{
			var option = grouping.Key;
			OptionExtensions.AddImageByGuid<FileModel>(
				_wrapper,
				option,
				grouping.Select(row => row.type_competitor_file_guid),
				AssetsSyvonex.IMAGE_EMPTY
				);

			return option;
		}
	}
}
