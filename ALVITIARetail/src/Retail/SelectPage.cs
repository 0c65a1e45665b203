using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Page of a select flow: it lists the options of the flow's current step as buttons, a tap
    /// takes one and shows the next step, the back button goes a step back. Text in the search
    /// bar lists the flow's search hits instead, and a tap on a hit ends the flow with it.
    /// </summary>
    public abstract class SelectPage<TOptions, TModel> : PageControl
        where TOptions : SelectOptions<TModel>
        where TModel : class
    {
        protected readonly TOptions _options;
        protected readonly SearchBarControl _searchbar;
        protected readonly TextControl _text_message;
        protected readonly ScrollView _listview;
        private readonly StackLayout _list;
        private readonly bool _add_to_history;
        private bool _is_showing_search_results;

        protected SelectPage(IWindowContext window_context, TOptions options, bool add_to_history = true, bool show_search_bar = true)
            : base(window_context, options.CurrentState?.Title ?? "#select")
        {
            _options = options;
            _options.SetPage(this);
            _add_to_history = add_to_history;
            _searchbar = new SearchBarControl(window_context)
            {
                TextChangedCommand = new Command(() => Tasks.Forget(search())),
                SearchButtonPressedCommand = new Command(() => Tasks.Forget(search())),
            };
            _searchbar.IsVisible = show_search_bar;
            _text_message = new TextControl(window_context) { LineBreakMode = LineBreakMode.WordWrap };
            _list = new StackLayout { Spacing = 5 };
            _listview = new ScrollView { Content = _list, VerticalOptions = LayoutOptions.FillAndExpand };
            Content = new StackLayout
            {
                Padding = new Thickness(10),
                Spacing = 10,
                Children = { _searchbar, _text_message, _listview },
            };
            _show(_options.GetCurrentOptions(), false);
        }

        /// <summary>
        /// The text searched for; a page with its own entry gives that entry's text.
        /// </summary>
        protected virtual string SearchBarText => _searchbar.Text;

        public override bool ShouldSaveInHistory() => _add_to_history;

        protected async Task search()
        {
            var text = SearchBarText;
            if (string.IsNullOrWhiteSpace(text))
            {
                _show(_options.GetCurrentOptions(), false);
                return;
            }
            _show((await _options.Search(text)).ToList(), true);
        }

        private void _show(IReadOnlyList<Option> options, bool are_search_results)
        {
            _is_showing_search_results = are_search_results;
            _text_message.Text = (options.Count == 0)
                ? "#no options found".Translate()
                : (are_search_results ? "#search results".Translate() : _options.CurrentState?.Title ?? string.Empty);
            _list.Children.Clear();
            foreach (var option in options)
            {
                _list.Children.Add(new TextButton(_window_context)
                {
                    Text = option.Title,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ClickedCommand = new Command(() => Tasks.Forget(_selectAsync(option))),
                });
            }
        }

        private async Task _selectAsync(Option option)
        {
            try
            {
                if (_is_showing_search_results)
                {
                    await _options.HandleSearchResultSelectedAsync(option);
                }
                else if (!await _options.SelectAsync(option))
                {
                    _show(_options.GetCurrentOptions(), false);
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, ex);
            }
        }

        protected override bool _handleBackButtonPressed()
        {
            if (!_is_showing_search_results && _options.Back())
            {
                _show(_options.GetCurrentOptions(), false);
                return true;
            }
            return base._handleBackButtonPressed();
        }
    }
}
