using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Xaml;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	/// <summary>
	/// Lists Options and reports a tap on one through OptionSelectedCommand; cancelling goes
	/// through CancelCommand. Both commands and Options must be set before the page is shown.
	/// </summary>
	internal sealed class SelectDialogPage : GroupedListPage
	{
		private IReadOnlyList<Item> _dataForSearch;
		private readonly bool _is_search_enabled;

		public Command<Option> OptionSelectedCommand;
		public Command CancelCommand;
		public ImmutableArray<Option> Options;

		internal SelectDialogPage(IWindowContext window_context, string title, bool is_search_enabled) : base(window_context, title, "")
		{
			_is_search_enabled = is_search_enabled;
		}


		protected override bool _isSearchEnabled => _is_search_enabled;

		protected override Xamarin.Forms.View _createPageLayoutView(ListPageControl list_page_control)
		{
			// The empty expanding view pushes the cancel button to the right edge.
			StackLayout button_layout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Xamarin.Forms.Thickness(10),
				VerticalOptions = LayoutOptions.Fill, // important so all children items are always being fully stretched inside this stack
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 38,
				Children =
				{
					new ContentView() { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 28 },

					new TextButton(_window_context)
					{
						Text = "#cancel".Translate(),
						ClickedCommand = new Command(() => CancelCommand.Execute(this)),
						HorizontalOptions = LayoutOptions.End,
						HeightRequest = 28,
						WidthRequest = 200,
					},
				},
			};

			return new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Children =
				{
					list_page_control,
					button_layout
				},
			};
		}

		protected override bool _shouldShowButtonNew() => false;
		protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult("#no options found.");

		/// <summary>
		/// Returns false so no detail page is opened; the tap only reports the option.
		/// </summary>
		protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			if (item is Option option)
			{
				SendSelected(option);
			}

			page_type = null;
			page_func = null;
			return false;
		}

		protected override bool _customValue(string type, Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			if (item is Option option)
			{
				SendSelected(option);
			}

			page_type = null;
			page_func = null;
			return false;
		}

		private void SendSelected(Option option)
		{
			OptionSelectedCommand?.Execute(option);
		}


		protected override bool _isCustomSearchEnabled => true;

		protected override async Task<IReadOnlyList<Item>> _customSearchInternalAsync(string[] search_terms)
		{
			// The full list is built once per search session and reused for every search term
			// change until _customSearchClear resets it.
			_dataForSearch = _dataForSearch ?? _updateList(doCustomSearch: true);
			var search_options = this._getSearchOptions();

			// Every option stays in the result; search only reorders by ranking, highest first.
			return _dataForSearch
				.Select(i => (i, ranking: i.SearchRanking(search_terms, search_options)))
				.OrderByDescending(tuple => tuple.ranking)
				.Select(tuple => tuple.i)
				.ToArray();
		}

		protected override void _customSearchClear()
		{
			_dataForSearch = null;
		}

		protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			return _updateList(doCustomSearch: false);
		}

		/// <summary>
		/// doCustomSearch does not change the result; the list is Options in their given order.
		/// </summary>
		private IReadOnlyList<Item> _updateList(bool doCustomSearch)
		{
			var result = new List<Item>();

			foreach (var option in Options)
			{
				result.Add(option);
			}

			return result;
		}
	}
}
