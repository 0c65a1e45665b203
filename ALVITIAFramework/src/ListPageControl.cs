/*
 * Builds a list page that stacks an optional search bar, three status labels and a container
 * holding the list plus a floating create button, and drives loading, searching and navigation
 * through an injected configuration. Navigation events start the cycle: appearing starts a
 * progress token, and appeared calls TriggerUpdateListAsync. That method saves list state, reloads
 * rows off the UI thread, pads them, reapplies the last search text and restores state. Searches
 * filter on a worker task, and a generation counter lets only the newest search write its results.
 * Taps and the create button ask the configuration for a page factory and navigate to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ALVITIA.Crypto;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.SQLite;
using Xamarin.Forms;
using Log = ALVITIA.Logging.Log;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Positions its children by hand in LayoutChildren instead of delegating to a stack layout, so
    /// the order in Children does not decide the vertical order.
    /// </summary>
    public sealed class ListPageControl : Xamarin.Forms.Layout<View>, IControlWithNavigationEvents
    {
        private readonly IWindowContext _window_context;
        private readonly Wrapper _wrapper;
        /// <summary>
        /// Source of label texts, rows, search behaviour, create choices and navigation targets;
        /// most decisions in this class are delegated to it.
        /// </summary>
        private readonly IListPageControlConfiguration _configuration;

        private readonly SearchBarControl _search_bar;
        private readonly FloatingActionButtonContainer _fab_container;
        private readonly TextControl _label_success;
        private readonly TextControl _label_no_search_results;
        private readonly TextControl _label_no_results;

        private readonly string _tablename;
        /// <summary>
        /// Assigned in the constructor; _setItemsSource and _initializeNewButton check it for null,
        /// because a failure earlier in the constructor leaves it unset.
        /// </summary>
        private ListControl _base_list;

        /// <summary>
        /// Full result of the last load: padding items at both ends when rows exist, otherwise an
        /// empty list with no padding, so Count == 0 means no rows. The search reads from this, and
        /// an empty search shows it directly.
        /// </summary>
        private List<Item> _data = new List<Item>();
        /// <summary>
        /// What the list currently shows: _data, a search result, or a fresh empty array. It stays
        /// null until the first load or search assigns it.
        /// </summary>
        private IReadOnlyList<Item> _items_source;
        /// <summary>
        /// Taken around every write of IsRefreshing and the item source, and around the generation
        /// check that decides whether a search result may be applied.
        /// </summary>
        private readonly object _lockList = new object();

        /// <summary>fab button to create a new item</summary>
        private FloatingActionButtonControl _button_new;
        /// <summary>
        /// True only between a finished WhenAppearedAsync and the next WhenDisappearingAsync. It
        /// keeps TriggerUpdateListAsync from saving view state during the first load, when no views
        /// have been shown yet.
        /// </summary>
        private bool _has_completed_appearing;

        /// <summary>
        /// updating while a updateDataAsync is still running
        /// </summary>
        private bool isUpdating;

        /// <summary>
        /// the generation of this search
        /// </summary>
        private long latest_generation;

        /// <summary>
        /// the text of the latest search, applied again after a reload
        /// </summary>
        private string _search_text = string.Empty;

        /// <summary>
        /// May be a filtered subset of the loaded rows while a search is active.
        /// </summary>
        public IReadOnlyList<Item> Source => _items_source;

        /// <summary>
        /// table_name is used only for tracking; null or empty falls back to "unknown".
        /// </summary>
        public ListPageControl(
                IWindowContext window_context,
                IListPageControlConfiguration configuration,
                String table_name = null)
        {
            this._window_context = window_context;
            this._wrapper = window_context.Wrapper;
            this._configuration = configuration;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.VerticalOptions = LayoutOptions.FillAndExpand;

            try
            {
                _search_bar = new SearchBarControl(window_context)
                {
                    Placeholder = "#search",
                    HeightRequest = 36,
                    SearchButtonPressedCommand = new Command(async e =>
                    {
                        // Pressing search runs the search at once, with a null text treated as
                        // empty.
                        await _searchAsync(_search_bar.Text ?? string.Empty);
                    }),
                    TextChangedCommand = new Command<TextChangedEventArgs>(e =>
                    {
                        // Text changes go through EventWithDelay with a value of 400 before
                        // searching. Even if several delayed searches run, the generation check in
                        // _searchAsync applies only the newest one's result.
                        EventWithDelay.InvokeOnMainThread(400, async () =>
                        {
                            await _searchAsync(_search_bar.Text ?? string.Empty);
                        });
                    }),
                    HasBluetoothIcon = configuration.GetPageHint() is IBarcodeEventHandlerBase
                };

                // Visibility is set through DeclarationScope.IsVisible rather than the control's
                // own property; the same pattern is used for every label below.
                ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_search_bar] = _configuration.IsSearchEnabled;

                // The three labels share one style and an OnlyVisibleIfNotEmptyBehavior, and each
                // starts hidden until a load or search result decides its visibility.
                _label_no_search_results = new TextControl(window_context)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                    HeightRequest = 36,
                    Behaviors =
                    {
                        new OnlyVisibleIfNotEmptyBehavior(window_context),
                    }
                };
                ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_label_no_search_results] = false;

                _label_success = new TextControl(window_context)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                    HeightRequest = 36,
                    Behaviors =
                    {
                        new OnlyVisibleIfNotEmptyBehavior(window_context),
                    }
                };
                ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_label_success] = false;

                _label_no_results = new TextControl(window_context)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                    HeightRequest = 36,
                    Behaviors =
                    {
                        new OnlyVisibleIfNotEmptyBehavior(window_context),
                    }
                };
                ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_label_no_results] = false;

                // Refresh starts a full reload without awaiting it, so exceptions inside it are
                // not seen here. Taps are routed to _onItemTapped, which opens the view page.
                _base_list = new ListControl(_window_context, configuration.GetPageHint())
                {
                    RefreshCommand = new Command(obj => Tasks.Forget(TriggerUpdateListAsync())),
                    ItemTappedCommand = new Command<ItemTappedEventArgs>(e => _onItemTapped(e)),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                // _items_source is still null at this point; the first real source arrives with
                // the first load.
                _base_list.SetSource(_items_source);

                _fab_container = new FloatingActionButtonContainer(window_context);
                // The configuration wraps the list in its own main view, which becomes the content
                // of the button container.
                _fab_container.ReplaceContent(configuration.CreateMainView(_base_list));

                // Must come after _base_list and _fab_container are created, because the create
                // button is added to the container and skipped when the list is missing.
                _initializeNewButton();

                // A null name becomes "unknown"; a non-null name first passes through NullIfEmpty,
                // and a null result from it also falls back to "unknown".
                _tablename = (table_name != null ? table_name.NullIfEmpty() : null) ?? "unknown";

                TrackingService.Track(TrackingState.View, "LIST", _tablename);
                this.Padding = new Thickness(AppStyle.PagePadding, 0, AppStyle.PagePadding, 0);
                // Add order only sets z-order; LayoutChildren places search bar, success, no
                // results and no search results on top, then the container.
                this.Children.Add(_search_bar);
                this.Children.Add(_fab_container);
                this.Children.Add(_label_success);
                this.Children.Add(_label_no_results);
                this.Children.Add(_label_no_search_results);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // A failure anywhere in setup is logged and shown as a message box instead of
                // being thrown, so the control is still created.
                Dialogs.OpenMessageBox(_window_context, ex);
            }
        }

        /// <summary>
        /// Each visible header row is preceded by a PagePadding gap and takes exactly its
        /// HeightRequest. Hidden rows take no space. For example, with PagePadding 8 and only the
        /// search bar and success label visible, the search bar sits at y+8 with height 36, success
        /// at y+52, and the container starts at y+88 with height - 88.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double total_height_used = 0;

            if (_search_bar.IsVisible)
            {
                total_height_used += AppStyle.PagePadding;
                double value_height = _search_bar.HeightRequest;
                _search_bar.Layout(new Rectangle(x, y + total_height_used, width, value_height));
                total_height_used += value_height;
            }
            if (_label_success.IsVisible)
            {
                total_height_used += AppStyle.PagePadding;
                double value_height = _label_success.HeightRequest;
                _label_success.Layout(new Rectangle(x, y + total_height_used, width, value_height));
                total_height_used += value_height;
            }
            if (_label_no_results.IsVisible)
            {
                total_height_used += AppStyle.PagePadding;
                double value_height = _label_no_results.HeightRequest;
                _label_no_results.Layout(new Rectangle(x, y + total_height_used, width, value_height));
                total_height_used += value_height;
            }
            if (_label_no_search_results.IsVisible)
            {
                total_height_used += AppStyle.PagePadding;
                double value_height = _label_no_search_results.HeightRequest;
                _label_no_search_results.Layout(new Rectangle(x, y + total_height_used, width, value_height));
                total_height_used += value_height;
            }
            // The container gets all remaining height below the visible rows, so the list grows or
            // shrinks as labels appear and disappear.
            _fab_container.Layout(new Rectangle(x, y + total_height_used, width, height - total_height_used));
        }

        #region IControlWithNavigationEvents Members

        /// <summary>
        /// These counters are part of the interface; nothing in this class reads or writes them.
        /// </summary>
        public bool IsInitialized { get; set; }
        public int TimesAppearing { get; set; }
        public int TimesAppeared { get; set; }
        public int TimesDisappearing { get; set; }
        public int TimesDisappeared { get; set; }

        async Task IControlWithNavigationEvents.WhenInitializingAsync()
        {
            // The success text is shown as the configuration gives it, untranslated, or empty. The
            // other two are translated and fall back to translated defaults. InitializeList also
            // sets two of these texts, and whichever runs later wins.
            _label_success.Text = (await _configuration.GetTextSuccessAsync())?.NullIfEmpty() ?? string.Empty;
            _label_no_search_results.Text = (await _configuration.GetTextNoSearchResultsFoundAsync())?.NullIfEmpty()?.Translate() ?? "#no search results found.".Translate();
            _label_no_results.Text = (await _configuration.GetTextNoResultsFoundAsync())?.NullIfEmpty()?.Translate() ?? "#no results found.".Translate();
        }

        Task IControlWithNavigationEvents.WhenAppearingAsync()
        {
            // Starts the refreshing progress token before the first load in WhenAppearedAsync.
            _window_context.GetWindowProgressHandler().Start(WindowProgressHandler.TokenIsRefreshing);
            return Task.CompletedTask;
        }

        async Task IControlWithNavigationEvents.WhenAppearedAsync()
        {
            // The flag is set only after the load, so this first TriggerUpdateListAsync skips
            // SaveStateAndDisposeViews.
            await TriggerUpdateListAsync();
            _has_completed_appearing = true;
        }

        Task IControlWithNavigationEvents.WhenDisappearingAsync()
        {
            // Saves state and drops views on leaving the page. Clearing the flag keeps the reload
            // on the next appearance from saving again before the list has been shown.
            _base_list.SaveStateAndDisposeViews();
            _has_completed_appearing = false;
            return Task.CompletedTask;
        }

        Task IControlWithNavigationEvents.WhenDisappearedAsync()
        {
            return Task.CompletedTask;
        }

        bool IControlWithNavigationEvents.HandleBackButtonPressed()
        {
            // Returns false for every back press and does nothing else.
            return false;
        }

        #endregion

        /// <summary>
        /// Keeps the field and the list control in step; the null check covers the source being set
        /// after a failed construction.
        /// </summary>
        private void _setItemsSource(IReadOnlyList<Item> value)
        {
            _items_source = value;
            if (_base_list != null) _base_list.SetSource(value);
        }

        private Item _searchFilter(Item row, string[] search_terms, SearchOptions search_options)
        {
            // A positive ranking keeps the row; null means the row is filtered out.
            return row.SearchRanking(search_terms, search_options) > 0 ? row : null;
        }

        public async Task SearchAsync(String search_text)
        {
            // Public entry for callers outside; it shares the generation counter with the search
            // bar's own searches.
            await _searchAsync(search_text);
        }

        private async Task _searchAsync(String search_text)
        {
            try
            {
                // Incremented before any await and captured, so a search started later makes every
                // older one skip applying its result.
                long current_generation = ++latest_generation;
                if (search_text == null) search_text = String.Empty;
                // Stored so TriggerUpdateListAsync can reapply the same filter after each reload.
                _search_text = search_text;
                // Lowercases the text and splits it on space, comma and semicolon, dropping empty
                // pieces. For example, "Foo, bar;;baz" gives foo, bar and baz. Whitespace-only
                // text gives no terms and takes the non-search branch.
                String[] search_terms = search_text.ToLowerInvariant().Split(new char[] { ' ', ',', ';', }).Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
                Boolean is_searching = search_terms.Length != 0;
                var search_options = _configuration.GetSearchOptions();

                if (is_searching == true)
                {
                    Log.Debug("List: search: {0}", search_terms.Select(s => '\'' + s + '\'').Join(", "));

                    lock (_lockList)
                    {
                        // Marks the list busy while the worker filters; the newest search clears
                        // the flag when it applies its result.
                        _base_list.IsRefreshing = true;
                    }
                    var search_results = await Task.Run(async () =>
                    {
                        // collect items and maintain levels in case of headers and so on
                        var result = new List<Item>();
                        // Pending headers by level 0 to 4: the most recent header at each level
                        // waits here until a matching row below it appears.
                        var last_searchable_item_with_header_level = new Item[5];
                        try
                        {
                            int level;
                            bool had_valid_children = false;

                            // use custom search only
                            // if is_custom_search_enabled == true
                            IReadOnlyList<Item> items =
                                _configuration.IsCustomSearchEnabled
                                ? _toListWithPadding(await _configuration.CustomSearchInternalAsync(search_terms) ?? ImmutableArray<Item>.Empty).ToImmutableArray()
                                : _data;

                            // Items are either the configuration's custom search result, padded
                            // like a load, or the loaded _data.
                            foreach (Item item in items)
                            {
                                switch (item.IsSearchable)
                                {
                                    case ItemSearchability.Always:
                                        // make sure it goes somewhere
                                        level = item is IHeaderItem ? ((IHeaderItem)item).HeaderLevel : last_searchable_item_with_header_level.Length - 1;
                                        if (level >= 0 && level < last_searchable_item_with_header_level.Length)
                                        {
                                            // we probably should check if the item already exists, but lets assume it is a mistake if
                                            // the last item that added content, is equal to the current item to be added
                                            last_searchable_item_with_header_level[level] = item;
                                            // delete everything underneath since we no longer have any valid header at this level
                                            for (int l = level + 1; l < last_searchable_item_with_header_level.Length; l++)
                                            {
                                                // A new header at level 1 drops pending headers at
                                                // levels 2 to 4, because they belonged to the
                                                // previous level-1 section.
                                                last_searchable_item_with_header_level[l] = null;
                                            }
                                        }
                                        break;
                                    case ItemSearchability.Never:
                                        // always add if valid children are found
                                        if (had_valid_children) result.Add(item);
                                        break;
                                    case ItemSearchability.NeverUnlessParent:
                                        // always add if no indent (parent), otherwise only add if had_valid_children
                                        if (item.GetIndent() == 0 || had_valid_children) result.Add(item);
                                        break;
                                    case ItemSearchability.Default:
                                    default:
                                        // Ranking decides a match; any searchability value not
                                        // handled above is treated as Default.
                                        var result_item = _searchFilter(item, search_terms, search_options);
                                        if (result_item != null)
                                        {
                                            had_valid_children = true;
                                            // add new headers if needed
                                            if (last_searchable_item_with_header_level.Any(x => x != null))
                                            {
                                                // Before the first matching row of a section, its
                                                // pending headers are emitted in level order and
                                                // then cleared. For example, header A at level 0,
                                                // header B at level 1, then two matching rows give
                                                // A, B, row, row, with the headers emitted once.
                                                for (int l = 0; l < last_searchable_item_with_header_level.Length; l++)
                                                {
                                                    if (last_searchable_item_with_header_level[l] != null) result.Add(last_searchable_item_with_header_level[l]);
                                                    last_searchable_item_with_header_level[l] = null;
                                                }
                                            }
                                            result.Add(result_item);
                                        }
                                        else
                                        {
                                            // A non-matching row resets the flag, so Never items
                                            // that follow are dropped until another row matches.
                                            had_valid_children = false;
                                        }
                                        break;
                                }
                            }

                            // after the search is completed, the configuration can also additional search work to modify the final search result (like to add direct search results which are not part of the data itself)
                            result = _configuration.CustomSearchInternalPost(result);
                        }
                        catch (Exception ex)
                        {
                            // On failure the rows collected so far are still returned and applied.
                            Log.Error(ex);
                            Dialogs.OpenMessageBox(_window_context, ex);
                        }
                        return result;
                    });
                    lock (_lockList)
                    {
                        // Only the newest search may touch the list. An older one finishing later
                        // discards its result and leaves IsRefreshing to the newer search.
                        if (current_generation == latest_generation)
                        {
                            Log.Debug("List: search result count: {0}", search_results.Count);
                            // The no-search-results label appears only when the filtered list is
                            // empty.
                            if (search_results.Count > 0)
                            {
                                ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_label_no_search_results] = false;
                            }
                            else
                            {
                                ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_label_no_search_results] = true;
                            }
                            _setItemsSource(search_results);
                            _base_list.IsRefreshing = false;
                        }
                    }
                }
                else
                {
                    lock (_lockList)
                    {
                        if (current_generation == latest_generation)
                        {
                            // An empty search restores the full loaded rows and hides the
                            // no-search-results label, even when _data itself is empty.
                            ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_label_no_search_results] = false;
                            _setItemsSource(_data);
                            _base_list.IsRefreshing = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, ex);
            }
        }

        /// <summary>
        /// Wraps rows in a leading PagePadding and a trailing BottomPadding item; for example, a, b
        /// become PagePadding, a, b, BottomPadding.
        /// </summary>
        private IEnumerable<Item> _toListWithPadding(IEnumerable<Item> enumerable)
        {
            yield return new SpecialListItem.PagePadding();
            foreach (Item item in enumerable)
            {
                yield return item;
            }
            yield return new SpecialListItem.BottomPadding();
        }

        private async Task _updateDataAsync()
        {
            // A call made while a load is running returns at once without waiting. The caller then
            // goes on to search over the _data that is already loaded.
            if (isUpdating)
                return;
            isUpdating = true;
            lock (_lockList)
            {
                _base_list.IsRefreshing = true;
            }

            var data_unpadded = await _getItemsSourceAsync();
            // A null or empty load gets no padding items, so the Count check below sees zero.
            if (data_unpadded != null && data_unpadded.Count > 0)
            {
                _data = _toListWithPadding(data_unpadded).ToList();
            }
            else
            {
                _data = new List<Item>();
            }

            if (_data.Count == 0)
            {
                ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_label_success] = false;
                // Whether the empty-result label shows is left to the configuration; the success
                // label is always hidden here.
                ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_label_no_results] = _configuration.ShouldShowLabelNoResults();
                lock (_lockList)
                {
                    // A fresh empty array is shown instead of _data.
                    _setItemsSource(new Item[0]);
                    _base_list.IsRefreshing = false;
                }
            }
            else
            {
                // With rows present, the success label's visibility comes from the configuration
                // and the no-results label is hidden.
                ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_label_success] = _configuration.ShouldShowLabelSuccess();
                ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_label_no_results] = false;
                lock (_lockList)
                {
                    _setItemsSource(_data);
                    _base_list.IsRefreshing = false;
                }
            }

            isUpdating = false;

            // scroll to item if neccessary
            if (global::Platform.IsNot(UserInterface.UWP))
            {
                try
                {
                    _configuration.GetInitialScrollLocation(out object item, out ScrollToPosition position, out bool animated);
                    _scrollTo(item, position, animated);
                }
                catch (Exception ex)
                {
                    Log.Warning("{0}", ex);
                }
            }
        }

        /// <summary>
        /// Scrolls within what is currently shown, so during a search only filtered rows can be
        /// found.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
            _scrollTo(item, position, animated);
        }

        /// <summary>
        /// Scroll to a specific item index
        /// </summary>
        private void _scrollTo(object item, ScrollToPosition position, bool animated)
        {
            // get index
            int item_index = -1;
            // Compares by reference over the shown items; the last match wins, and -1 is passed
            // when the item is not there.
            int j = 0;
            foreach (object block in _items_source)
            {
                if (block == item)
                {
                    item_index = j;
                }
                j++;
            }

            // Both the item and its index are handed on, so the list control gets -1 for an item
            // that is not shown.
            _base_list.ScrollTo(item, item_index, position, animated);
        }



        private async Task<IReadOnlyList<Item>> _getItemsSourceAsync()
        {
            // Loading and model preloading run on a worker task so the UI thread stays free.
            return await Task.Run(async () =>
            {
                try
                {
                    var items = await _configuration.UpdateListInternalAsync();
                    // Each row's model puts what its cell shows into the entry, off the UI thread.
                    foreach (var item in items ?? Array.Empty<Item>())
                        if (item.Payload is ALVITIA.DatabaseSchema.Model model)
                            await model.PreloadAsync(item);
                    // May return null; _updateDataAsync treats null like an empty load.
                    return items;
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    Dialogs.OpenMessageBox(_window_context, ex);
                    // A failed load is logged and shown, and null makes the page display the
                    // no-results state.
                    return null;
                }
            });
        }

        /// <summary>
        /// Order matters: save view state, reload rows, clear the custom search, reapply the last
        /// search text so the filter survives the reload, then restore state over the new items.
        /// </summary>
        public async Task TriggerUpdateListAsync()
        {
            if (_has_completed_appearing)
            {
                _base_list.SaveStateAndDisposeViews();
            }
            await _updateDataAsync();
            // Runs before the search is reapplied, so a custom search starts again after each
            // reload.
            _configuration.CustomSearchClear();
            await _searchAsync(_search_text);
            await _base_list.RestoreStateAsync();
        }

        /// <summary>
        /// Handle creation and navigation to another page.
        /// </summary>
        private void _handleCreateValue()
        {
            // WhatCanBeCreated returns choices, a title and a cancel text. Null choices mean a
            // single create path without an action sheet.
            try
            {
                string cancelText;
                string[] choices;
                string title;
                (choices, title, cancelText) = _configuration.WhatCanBeCreated();

                if (choices != null)
                {
                    // handle multiple options
                    choices = choices.Select(t => t?.Translate()?.Trim()).Where(t => !String.IsNullOrEmpty(t)).ToArray();
                    title = title.Translate() ?? String.Empty;
                    cancelText = cancelText.Translate() ?? "#cancel".Translate();
                    Dialogs.OpenActionSheet(new ActionSheetParameters(_window_context)
                    {
                        Title = title,
                        ButtonCancel = cancelText,
                        Buttons = choices.ToImmutableArray(),
                        HandleResult = type =>
                        {
                            // Cancelling or dismissing the sheet creates nothing.
                            if (type != null && type != cancelText)
                            {
                                // Navigation happens only when CreateValue returns true and gives
                                // both a type and a page factory.
                                if (_configuration.CreateValue(type, out Type type2, out Func<BasePageControl> view_creator))
                                {
                                    if (type2 != null && view_creator != null)
                                    {
                                        // Navigation progress is started before the new page is
                                        // built and pushed.
                                        BasePageControl.StartNavigationProgress(_window_context);
                                        _window_context.GetNavigation().NavigateTo(view_creator());
                                    }
                                }
                            }
                        }
                    });
                }
                else
                {
                    // handle non options
                    if (_configuration.CreateValue(null, out Type type, out Func<BasePageControl> view_creator))
                    {
                        // Same rule as in the sheet path, with null passed as the choice.
                        if (type != null && view_creator != null)
                        {
                            BasePageControl.StartNavigationProgress(_window_context);
                            _window_context.GetNavigation().NavigateTo(view_creator());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, ex);
            }
        }


        /// <summary>
        /// Handle sending a value to another page.
        /// </summary>
        public void SendCustomValue(String type, Item item)
        {
            // Headers are ignored and special items only clear the selection. Other rows go to
            // CustomValue, and a false result clears the selection. Unlike SendViewValue, no
            // navigation progress is started before navigating.
            try
            {
                if (item != null)
                {
                    // check if item is a header and if it should handle it as a navigation event
                    if (item is IHeaderItem)
                    {
                    }
                    // check if item is a special item
                    else if (item is SpecialListItem)
                    {
                        _base_list.ClearSelection();
                    }
                    else
                    {
                        if (_configuration.CustomValue(type, item, out Type type2, out Func<BasePageControl> view_creator))
                        {
                            if (type2 != null && view_creator != null)
                            {
                                _window_context.GetNavigation().NavigateTo(view_creator());
                            }
                        }
                        else
                        {
                            _base_list.ClearSelection();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, ex);
            }
        }

        /// <summary>
        /// Handle sending a value to another page.
        /// </summary>
        public void SendViewValue(Item item)
        {
            // Opens the view page for a tapped row. Headers do nothing, special items clear the
            // selection, and a false from ViewValue clears the selection so the row can be tapped
            // again.
            try
            {
                if (item != null)
                {
                    // check if item is a header and if it should handle it as a navigation event
                    if (item is IHeaderItem)
                    {
                    }
                    // check if item is a special item
                    else if (item is SpecialListItem)
                    {
                        _base_list.ClearSelection();
                    }
                    else
                    {
                        if (_configuration.ViewValue(item, out Type type2, out Func<BasePageControl> view_creator))
                        {
                            if (type2 != null && view_creator != null)
                            {
                                BasePageControl.StartNavigationProgress(_window_context);
                                _window_context.GetNavigation().NavigateTo(view_creator());
                            }
                        }
                        else
                        {
                            _base_list.ClearSelection();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, ex);
            }
        }

        /// <summary>
        /// One-shot guard for InitializeList.
        /// </summary>
        private bool _is_list_initialized = false;
        public SearchBarControl SearchBar { get { return _search_bar; } }
        public FloatingActionButtonContainer FabContainer => _fab_container;
        /// <summary>
        /// Translates and sets the success and no-results texts once; every later call returns at
        /// once, even if the first attempt failed.
        /// </summary>
        public void InitializeList(string text_new_entry, string text_success, string text_no_results)
        {
            if (_is_list_initialized == true)
            {
                return;
            }

            _is_list_initialized = true;

            try
            {
                _label_success.Text = text_success.Translate();
                _label_no_results.Text = text_no_results.Translate();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, ex);
                return;
            }
        }

        private void _onItemTapped(ItemTappedEventArgs e)
        {
            // Only Item instances lead to navigation; anything else is logged and ignored.
            if (e.Item is Item)
            {
                SendViewValue(e.Item as Item);
            }
            else
            {
                Log.Warning($"_onItemTapped: Item is not an item: {e.Item}");
            }
        }

        /// <summary>
        /// The create button is added only when the configuration asks for it and the list exists.
        /// It is Normal size on tablets and Mini elsewhere. A failure while building it is logged,
        /// and the page is left without the button.
        /// </summary>
        private void _initializeNewButton()
        {
            if (_configuration.ShouldShowButtonNew())
            {
                if (_base_list == null)
                {
                    Log.Debug("Failed to enable the FAB because base_list is null!");
                    return;
                }

                Log.Debug("Enable the floating action button (FAB)");

                try
                {
                    _button_new = new FloatingActionButtonControl(_window_context)
                    {
                        AutomationId = "button-new-entry",
                        StyleId = "button-new-entry",
                        FontIcon = AssetsSyvonex.FONT_ICON_ADD_WHITE,
                        ColorNormal = AppStyle.DefaultFloatingActionButtonColor,
                        ColorPressed = Color.FromHex("#0086cc"),
                        ColorRipple = Color.FromHex("#0086cc"),
                        ClickedCommand = new AsyncCommand(() => { _handleCreateValue(); return Task.CompletedTask; }),
                        Size = Device.Idiom == TargetIdiom.Tablet ? FloatingActionButtonSize.Normal : FloatingActionButtonSize.Mini
                    };

                    // The button is added to the same container that holds the main view, and its
                    // click opens the create flow in _handleCreateValue.
                    _fab_container.AddFab(_button_new);
                }
                catch (Exception e)
                {
                    Log.Error("Error while creating the FAB: {0}", e);
                }
            }
        }
    }
}
