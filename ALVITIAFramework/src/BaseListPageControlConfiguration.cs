/*
 * Adapts a subclass to IListPageControlConfiguration by implementing every interface member
 * explicitly and forwarding it to a protected underscore-named method, so subclasses override
 * those methods rather than the interface. Only the list loader and the search-enabled flag are
 * abstract. The rest have defaults: no custom search, nothing creatable, no page for create,
 * custom or view actions, labels and the New button shown, and empty texts. Custom search by
 * default ignores its terms and reloads the full list through the same abstract loader.
 */
namespace ALVITIA.Framework
{
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using Forms;
	using Standard;
	using Xamarin.Forms;

	/// <summary>
	/// Base list page control configuration.
	/// </summary>
	public abstract class BaseListPageControlConfiguration : IListPageControlConfiguration
	{

		/// <summary>
		/// Kept for subclasses; the wrapper is read from the window context once, at construction.
		/// </summary>
		protected readonly IWindowContext _window_context;
		protected readonly Wrapper _wrapper;

		private readonly BasePageControl _page;

		#region Creation

		/// <summary>
		/// window_context must not be null, because its Wrapper is read here.
		/// </summary>
		protected BaseListPageControlConfiguration(IWindowContext window_context, BasePageControl page)
		{
			this._window_context = window_context;
			this._wrapper = window_context.Wrapper;

			this._page = page;
		}

		#endregion
		#region IListPageControlConfiguration

		/// <summary>
		/// Returns the page given to the constructor, unchanged.
		/// </summary>
		[PermitNull]
		BasePageControl IListPageControlConfiguration.GetPageHint() => this._page;

		[PermitNull]
		View IListPageControlConfiguration.CreateMainView([PermitNull] View value) => this._createMainView(value);

		bool IListPageControlConfiguration.IsSearchEnabled => this._isSearchEnabled;

		SearchOptions IListPageControlConfiguration.GetSearchOptions() => this._getSearchOptions();

		/// <summary>
		/// The three out values come from the overridable _getInitialScrollLocation.
		/// </summary>
		void IListPageControlConfiguration.GetInitialScrollLocation(out object item_to_scroll_to,
			out ScrollToPosition position, out bool animated) =>
			this._getInitialScrollLocation(out item_to_scroll_to, out position, out animated);

		Task<IReadOnlyList<Item>> IListPageControlConfiguration.UpdateListInternalAsync() => this._updateListInternalAsync();

		bool IListPageControlConfiguration.IsCustomSearchEnabled => this._isCustomSearchEnabled;
		[PermitNull]
		Task<IReadOnlyList<Item>> IListPageControlConfiguration
				.CustomSearchInternalAsync(string[] search_terms) =>
						this._customSearchInternalAsync(search_terms);
		void IListPageControlConfiguration.CustomSearchClear() => this._customSearchClear();
		[PermitNull]
		List<Item> IListPageControlConfiguration.CustomSearchInternalPost([PermitNull] List<Item> value) =>
						this._customSearchInternalPost(value);

		(string[], string, string) IListPageControlConfiguration.WhatCanBeCreated() => this._whatCanBeCreated();

		/// <summary>
		/// Create, custom and view requests return whether a page applies, handing back its type
		/// and a factory through the out parameters.
		/// </summary>
		bool IListPageControlConfiguration.CreateValue(string what, out Type page_type,
				out Func<BasePageControl> page_func) => this._createValue(what, out page_type, out page_func);

		bool IListPageControlConfiguration.CustomValue([PermitNull]string type, Item item, out Type page_type,
				out Func<BasePageControl> page_func) =>
						this._customValue(type, item, out page_type, out page_func);

		bool IListPageControlConfiguration.ViewValue(Item item, out Type page_type,
				out Func<BasePageControl> page_func) => this._viewValue(item, out page_type, out page_func);

		bool IListPageControlConfiguration.ShouldShowLabelSuccess() => this._shouldShowLabelSuccess();

		bool IListPageControlConfiguration.ShouldShowLabelNoResults() => this._shouldShowLabelNoResults();

		bool IListPageControlConfiguration.ShouldShowButtonNew() => this._shouldShowButtonNew();

		Task<string> IListPageControlConfiguration.GetTextNoSearchResultsFoundAsync() => this._getTextNoSearchResultsFoundAsync();

		Task<string> IListPageControlConfiguration.GetTextNoResultsFoundAsync() => this._getTextNoResultsFoundAsync();

		Task<string> IListPageControlConfiguration.GetTextSuccessAsync() => this._getTextSuccessAsync();

		#endregion
		#region Abstract members

		/// <returns>Task</returns>
		protected abstract Task<IReadOnlyList<Item>> _updateListInternalAsync();

		#endregion
		#region Protected

		/// <summary>
		/// By default the supplied view is returned as it is, so the page keeps its own main view.
		/// </summary>
		protected virtual View _createMainView(View value) => value;

		protected virtual void _getInitialScrollLocation(out object item_to_scroll_to, out ScrollToPosition position,
			out bool animated)
		{
			// A null target means no initial scroll, so the position and animation values only
			// matter when an override supplies an item.
			item_to_scroll_to = null;
			position = ScrollToPosition.MakeVisible;
			animated = false;
		}

		/// <summary>
		/// Returns the default value of SearchOptions unless overridden.
		/// </summary>
		protected virtual SearchOptions _getSearchOptions() =>
				default(SearchOptions);

		/// <summary>
		/// Each subclass must decide whether the standard search is offered.
		/// </summary>
		protected abstract bool _isSearchEnabled { get; }
		/// <summary>
		/// Custom search is off by default; the default custom search below just returns
		/// _updateListInternalAsync's full list without filtering.
		/// </summary>
		protected virtual bool _isCustomSearchEnabled => false;

		/// <returns>Task</returns>
		protected virtual Task<IReadOnlyList<Item>> _customSearchInternalAsync(string[] search_terms) =>
				this._updateListInternalAsync();

		/// <summary>
		/// Nothing to reset by default, since the default custom search keeps no state.
		/// </summary>
		protected virtual void _customSearchClear() { }
		[PermitNull]
		protected virtual List<Item> _customSearchInternalPost([PermitNull]List<Item> value) => value;

		/// <summary>
		/// Three nulls mean nothing can be created from this list.
		/// </summary>
		protected virtual (string[] types, string label, string label_in_text) _whatCanBeCreated() => (null, null, null);

		/// <summary>
		/// The default refuses creation: it returns false with both outputs null, and the custom
		/// and view handlers below do the same.
		/// </summary>
		protected virtual bool _createValue(string what, out Type page_type, out Func<BasePageControl> page_func)
		{
			page_type = null;
			page_func = null;
			return false;
		}

		protected virtual bool _customValue([PermitNull] string type, Item item, out Type page_type, out Func<BasePageControl> page_func)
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
		/// Both labels and the New button are shown unless a subclass turns them off.
		/// </summary>
		protected virtual bool _shouldShowLabelSuccess() => true;
		protected virtual bool _shouldShowLabelNoResults() => true;
		protected virtual bool _shouldShowButtonNew() => true;

		/// <summary>
		/// Each text defaults to an already completed task holding an empty string.
		/// </summary>
		protected virtual Task<string> _getTextNoSearchResultsFoundAsync() => Task.FromResult(string.Empty);
		protected virtual Task<string> _getTextNoResultsFoundAsync() => Task.FromResult(string.Empty);
		protected virtual Task<string> _getTextSuccessAsync() => Task.FromResult(string.Empty);

		#endregion

	}
}
