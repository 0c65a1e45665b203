using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// What a <see cref="ListPageControl"/> asks its page: the rows, searching, the texts shown
    /// for no or found results, and the pages to open for new, custom and tapped rows (false:
    /// nothing to open).
    /// </summary>
    public interface IListPageControlConfiguration
    {
        [return: PermitNull]
        BasePageControl GetPageHint();

        [return: PermitNull]
        View CreateMainView([PermitNull] View value);

        bool IsSearchEnabled { get; }

        SearchOptions GetSearchOptions();

        void GetInitialScrollLocation(out object item_to_scroll_to, out ScrollToPosition position, out bool animated);

        Task<IReadOnlyList<Item>> UpdateListInternalAsync();

        bool IsCustomSearchEnabled { get; }

        Task<IReadOnlyList<Item>> CustomSearchInternalAsync(string[] search_terms);

        void CustomSearchClear();

        List<Item> CustomSearchInternalPost([PermitNull] List<Item> value);

        /// <summary>
        /// The names of what can be created, the value chosen without asking, and the header of
        /// the choice.
        /// </summary>
        (string[] names, string value, string header) WhatCanBeCreated();

        bool CreateValue(string what, out Type page_type, out Func<BasePageControl> page_func);

        bool CustomValue([PermitNull] string type, Item item, out Type page_type, out Func<BasePageControl> page_func);

        bool ViewValue(Item item, out Type page_type, out Func<BasePageControl> page_func);

        bool ShouldShowLabelSuccess();

        bool ShouldShowLabelNoResults();

        bool ShouldShowButtonNew();

        Task<string> GetTextNoSearchResultsFoundAsync();

        Task<string> GetTextNoResultsFoundAsync();

        Task<string> GetTextSuccessAsync();
    }
}
