/*
 * Abstract page that hosts a ListPageControl and serves as its configuration source. The
 * constructor registers an initialization step that creates the control with this page as an
 * argument and sets the page Content from _createPageLayoutView. Each
 * IListPageControlConfiguration member is implemented explicitly and forwards to a protected hook.
 * Subclasses must supply search availability and the list loading task, and may override the rest,
 * whose defaults show the labels and the new button, return empty texts and decline create, custom
 * and view requests. The public methods and protected shortcuts all go through _list_page_control.
 */
using ALVITIA.Forms;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public abstract class ListPage : DialogControl, IGroupedHeaderTapHandler, IListPageControlConfiguration
    {
        #region Protected Properties

        /// <summary>
        /// Assigned only inside the initialization step registered in the constructor, so the
        /// shortcuts below and the public methods need that step to have run; before it, they
        /// dereference null.
        /// </summary>
        protected ListPageControl _list_page_control;
        protected abstract bool _isSearchEnabled { get; }
        /// <summary>
        /// Supplies the items for the list, and is also the default result of a custom search.
        /// </summary>
        protected abstract Task<IReadOnlyList<Item>> _updateListInternalAsync();

        protected FloatingActionButtonContainer _fab_container => _list_page_control.FabContainer;
        protected SearchBarControl _search_bar => _list_page_control.SearchBar;
        protected IReadOnlyList<Item> _items_source => _list_page_control.Source;

        #endregion //Protected Properties

        #region Init

        protected ListPage(
            IWindowContext window_context,
            string title, string table_name = null)
            : base(window_context, title)
        {
            // The control is created with this page and table_name, and Content is then whatever
            // _createPageLayoutView returns for it.
            Initialize.Add(0, () =>
            {
                _list_page_control = new ListPageControl(window_context, this, table_name);
                Content = _createPageLayoutView(_list_page_control);
            });
        }

        #endregion //Init

        #region Protected Methods

        /// <summary>
        /// By default the list control itself is the page content; overrides can wrap it in a
        /// larger layout.
        /// </summary>
        protected virtual View _createPageLayoutView(ListPageControl list_page_control) => list_page_control;

        #endregion //Protected Methods

        #region Public Methods

        public async Task TriggerUpdateListAsync()
        {
            await _list_page_control.TriggerUpdateListAsync();
        }
        public void SendCustomValue(string type, Item item)
        {
            _list_page_control.SendCustomValue(type, item);
        }
        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
            _list_page_control.ScrollTo(item, position, animated);
        }

        #endregion //Public Methods

        #region IGroupedHeaderTapHandler Implementation

        void IGroupedHeaderTapHandler.OnHeaderTapped(IHeaderItem key)
        {
            _onHeaderTapped(key);
        }
        bool IGroupedHeaderTapHandler.IsHeaderExpanded(IHeaderItem key)
        {
            return _isHeaderExpanded(key);
        }

        /// <summary>
        /// By default, taps on group headers are ignored and every header reports as collapsed.
        /// </summary>
        protected virtual void _onHeaderTapped(IHeaderItem key) { }
        protected virtual bool _isHeaderExpanded(IHeaderItem key) => false;

        #endregion //IGroupedHeaderTapHandler Implementation

        #region IListPageControlConfiguration Implementation

        /// <summary>
        /// The page itself serves as the page hint.
        /// </summary>
        BasePageControl IListPageControlConfiguration.GetPageHint() => this;
        View IListPageControlConfiguration.CreateMainView(View value)
            => _createMainView(value);
        bool IListPageControlConfiguration.IsSearchEnabled => _isSearchEnabled;
        SearchOptions IListPageControlConfiguration.GetSearchOptions() => _getSearchOptions();
        void IListPageControlConfiguration.GetInitialScrollLocation(out object item_to_scroll_to, out ScrollToPosition position, out bool animated)
        {
            _getInitialScrollLocation(out item_to_scroll_to, out position, out animated);
        }
        Task<IReadOnlyList<Item>> IListPageControlConfiguration.UpdateListInternalAsync() => _updateListInternalAsync();
        bool IListPageControlConfiguration.IsCustomSearchEnabled => _isCustomSearchEnabled;
        Task<IReadOnlyList<Item>> IListPageControlConfiguration.CustomSearchInternalAsync(string[] search_terms)
        {
            return _customSearchInternalAsync(search_terms);
        }
        void IListPageControlConfiguration.CustomSearchClear() => _customSearchClear();
        List<Item> IListPageControlConfiguration.CustomSearchInternalPost(List<Item> value)
        {
            return _customSearchInternalPost(value);
        }
        (string[] names, string value, string header) IListPageControlConfiguration.WhatCanBeCreated()
        {
            return _whatCanBeCreated();
        }
        bool IListPageControlConfiguration.CreateValue(string what, out Type page_type, out Func<BasePageControl> page_func)
        {
            return _createValue(what, out page_type, out page_func);
        }

        bool IListPageControlConfiguration.CustomValue(string type, Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            return _customValue(type, item, out page_type, out page_func);
        }
        bool IListPageControlConfiguration.ViewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            return _viewValue(item, out page_type, out page_func);
        }
        bool IListPageControlConfiguration.ShouldShowLabelSuccess() => _shouldShowLabelSuccess();
        bool IListPageControlConfiguration.ShouldShowLabelNoResults() => _shouldShowLabelNoResults();
        bool IListPageControlConfiguration.ShouldShowButtonNew() => _shouldShowButtonNew();
        Task<string> IListPageControlConfiguration.GetTextNoSearchResultsFoundAsync() => _getTextNoSearchResultsFoundAsync();
        Task<string> IListPageControlConfiguration.GetTextNoResultsFoundAsync() => _getTextNoResultsFoundAsync();
        Task<string> IListPageControlConfiguration.GetTextSuccessAsync() => _getTextSuccessAsync();

        protected virtual View _createMainView(View value) => value;
        /// <summary>
        /// Default: no item to scroll to, with MakeVisible and no animation for the other two
        /// values.
        /// </summary>
        protected virtual void _getInitialScrollLocation(out object item_to_scroll_to, out ScrollToPosition position, out bool animated)
        {
            item_to_scroll_to = null;
            position = ScrollToPosition.MakeVisible;
            animated = false;
        }
        protected virtual SearchOptions _getSearchOptions() => default;

        protected virtual bool _isCustomSearchEnabled => false;
        /// <summary>
        /// Without an override, the search terms are ignored and the list is loaded exactly as
        /// _updateListInternalAsync loads it.
        /// </summary>
        protected virtual Task<IReadOnlyList<Item>> _customSearchInternalAsync(string[] search_terms)
        {
            return _updateListInternalAsync();
        }
        protected virtual void _customSearchClear() { }
        /// <summary>
        /// Passes search results through unchanged; overrides can filter or reorder them here.
        /// </summary>
        protected virtual List<Item> _customSearchInternalPost(List<Item> value) => value;

        protected virtual (string[] names, string value, string header) _whatCanBeCreated()
        {
            // The default tuple has all three parts null.
            return (null, null, null);
        }

        /// <summary>
        /// The create, custom and view hooks all default to false with both out values null;
        /// overrides fill page_type and page_func when they handle the request.
        /// </summary>
        protected virtual bool _createValue(string what, out Type page_type, out Func<BasePageControl> page_func)
        {
            page_type = null;
            page_func = null;
            return false;
        }

        protected virtual bool _customValue(string type, Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            page_type = null;
            page_func = null;
            return false;
        }

        protected virtual bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            page_type = null;
            page_func = null;
            return false;
        }

        /// <summary>
        /// Labels and the new button are shown by default, and the three texts below default to
        /// empty strings.
        /// </summary>
        protected virtual bool _shouldShowLabelSuccess() => true;
        protected virtual bool _shouldShowLabelNoResults() => true;
        protected virtual bool _shouldShowButtonNew() => true;
        protected virtual Task<string> _getTextNoSearchResultsFoundAsync() => Task.FromResult(string.Empty);
        protected virtual Task<string> _getTextNoResultsFoundAsync() => Task.FromResult(string.Empty);
        protected virtual Task<string> _getTextSuccessAsync() => Task.FromResult(string.Empty);

        #endregion //IListPageControlConfiguration Implementation
    }
}
