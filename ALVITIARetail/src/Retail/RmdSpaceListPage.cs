/*
 * Lists a shop's rmd spaces and lets the user pick a space type for a new or existing space,
 * either step by step or by free-text search, then opens the edit page. Creating from the list
 * builds a prefilled RmdSpaceModel and hands it to RmdTypeSpaceSelectOptions, which
 * RmdTypeSpaceSelectPage shows. The options narrow the in-app type rows through four states
 * (division, group, sub-group, type), each filtered by the values picked in the earlier ones. A
 * final pick or a search hit writes the type and division ids into that shared model and navigates
 * to the edit page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Collections;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using System.Collections.Immutable;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions("rmd-appuser")]
    public class RmdSpaceListPage : ListPage
    {
        /// <summary>
        /// The shop whose spaces are listed; when it is null the list update returns null instead
        /// of items.
        /// </summary>
        private readonly ShopModel _shop;
        /// <summary>
        /// Optional type filter; null or empty means no filtering, both here and in the select
        /// options it is passed on to.
        /// </summary>
        private readonly string _type_rmd_space_type;

        public RmdSpaceListPage(IWindowContext window_context, ShopModel shop, string type_rmd_space_type)
            : base(window_context, "#rmd_spaces", Tables.GetTableName(typeof(RmdSpaceModel)))
        {
            _shop = shop;
            _type_rmd_space_type = type_rmd_space_type;
        }

        public override async Task<MenuDefinition> GetMenuAsync()
        {
            return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
        }

        protected override Task<string> _getTextNoResultsFoundAsync()
        {
            return Task.FromResult("#no rmd_spaces found!");
        }

        /// <summary>
        /// Ignores what and always returns true. The space model is built only when page_func runs,
        /// and it has no type yet because the select page sets it.
        /// </summary>
        protected override bool _createValue(string what, out Type page_type, out Func<BasePageControl> page_func)
        {
            page_type = typeof(RmdTypeSpaceSelectPage);
            page_func = () =>
            {
                var rmd_space = new RmdSpaceModel(TableInstance.Create(_wrapper, _shop.server_id))
                {
                    rmd_space_shop_id = _shop.id,
                    rmd_space_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _shop.server_id],
                    rmd_space_date_available_from = UnixTimestamp.Now,
                    rmd_space_status = "OK"
                };

                return new RmdTypeSpaceSelectPage(
                    _window_context,
                    new RmdTypeSpaceSelectOptions(_window_context, EditPageMode.Insert, rmd_space, type_rmd_space_type: _type_rmd_space_type));
            };

            return true;
        }

        /// <summary>
        /// The base class gets the first chance. Only when it declines does a
        /// TableItem&lt;RmdSpaceModel&gt; open in Update mode. Header and spacer rows return false
        /// and open nothing.
        /// </summary>
        protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            if (!base._viewValue(item, out page_type, out page_func))
            {

                if (item is TableItem<RmdSpaceModel> itemPostool)
                {
                    page_type = typeof(RmdSpaceEditPage);
                    page_func = () =>
                    {
                       return new RmdSpaceEditPage(_window_context, EditPageMode.Update, itemPostool.Payload);
                    };
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
        {
            if (_shop == null)
                return null;

            // With a filter, the ids of all type rows of that type are gathered once into a hash
            // set, so the per-space check is a set lookup; null keeps every space. E.g. a filter
            // matching types 4 and 7 keeps only spaces whose type id is 4 or 7.
            var type_rmd_space_ids_nullable = !string.IsNullOrEmpty(_type_rmd_space_type) ? _wrapper.Get<RmdListTypeSpaceService>().GetBy(q => q.type_rmd_space_type == _type_rmd_space_type).Select(type_rmd_space => type_rmd_space.id).ToImmutableHashSet() : null;
            // Spaces are grouped by division, and each group is ordered by its long label
            // (ToLabelLong is passed "null").
            var groups = _wrapper.Get<RmdSpaceService>().GetByShopID(_shop.server_id, _shop.id)
                .Where(rmd_space => type_rmd_space_ids_nullable == null || type_rmd_space_ids_nullable.Contains(rmd_space.rmd_space_type_rmd_space_id))
                .GroupBy(rmd_space => rmd_space.GetDivision())
                .Select(g => new Grouping<Division, RmdSpaceModel>(g.Key, g.OrderBy(p => p.ToLabelLong("null"))));

            // Flat layout for each division: a header, a medium spacer, then for each location
            // group a sub-header with its spaces, and a large spacer closing the division.
            var list = new List<Item>();

            foreach (var group in groups)
            {
                list.Add(new HeaderItem<Division>(group.Key));
                list.Add(new SpecialListItem.EmptySpaceMedium());

                // OrderBy is stable, so within one location group the label order from the
                // grouping step is kept.
                var array = group.OrderBy(rs => rs.LocationGroupName).ToArray();

                // The set yields each location group name once; the Where then gathers every space
                // with that name, so each name gets exactly one sub-header.
                foreach (var key in new HashSet<string>(array.Select(rs => rs.LocationGroupName)))
                {
                    list.Add(new HeaderItem2<string>(key));
                    list.AddRange(array.Where(rs => rs.LocationGroupName == key).Select(t => new TableItem<RmdSpaceModel>(t)));
                }

                list.Add(new SpecialListItem.EmptySpaceLarge());
            }

            return list;
        }

        protected override bool _isSearchEnabled
        {
            get
            {
                return false;
            }
        }
    }

    public sealed class RmdTypeSpaceSelectOptions : SelectOptions<ListTypeRmdSpaceModel>
    {
        readonly EditPageMode mode;
        /// <summary>
        /// The model being created or edited; both selection paths write the chosen type and
        /// division into it before opening the edit page.
        /// </summary>
        internal readonly RmdSpaceModel rmd_space;
        readonly string type_rmd_space_type;
        /// <summary>
        /// When set, selection returns to this page instead of opening a new edit page.
        /// </summary>
        readonly BasePageControl pageToReturnTo;
        /// <summary>
        /// The state names double as the keys of the values dictionary read in FilterOptions and
        /// GetSelection, so renaming one breaks those lookups.
        /// </summary>
        public override SelectState[] States
        {
            get
            {
                return new SelectState[] {
                        new SelectState("division", "#division".Translate()),
                        new SelectState("group", "#gruppe".Translate()),
                        new SelectState("group_sub", "#group_sub".Translate()),
                        new SelectState("rmd_space", "#rmd_space".Translate()),
                        };
            }
        }

        /// <summary>
        /// Re-reads the cached rows on every access and keeps only those with in_app == 1. It does
        /// not apply type_rmd_space_type, so GetSelection and Search see all in-app types.
        /// </summary>
        IEnumerable<ListTypeRmdSpaceModel> data
        {
            get
            {
                return _wrapper.Get<RmdListTypeSpaceService>().CachedDataUnfiltered.GetAll().Where(r => r.in_app == 1);
            }
        }

        public RmdTypeSpaceSelectOptions(IWindowContext window_context, EditPageMode mode, RmdSpaceModel rmd_space, BasePageControl pageToReturnTo = null, String type_rmd_space_type = null)
            : base(window_context)
        {
            this.mode = mode;
            this.rmd_space = rmd_space;
            this.type_rmd_space_type = type_rmd_space_type;
            this.pageToReturnTo = pageToReturnTo;
        }



        /// <summary>
        /// Rows lacking a group, sub-group or name are dropped before any state, so a group or
        /// sub-group option only appears if it holds rows with a name.
        /// </summary>
        protected override ImmutableArray<Option> FilterOptions(SelectState state, Dictionary<string, string> values)
        {
            var valid_rows = data.Where(row => !String.IsNullOrEmpty(row.type_rmd_space_group) && !String.IsNullOrEmpty(row.type_rmd_space_group_sub) && !String.IsNullOrEmpty(row.type_rmd_space_name));
            if (!String.IsNullOrEmpty(type_rmd_space_type))
            {
                valid_rows = valid_rows.Where(t => t.type_rmd_space_type == type_rmd_space_type);
            }
            IEnumerable<Option> options;
            if (state.Name == "division")
            {
                // Each division's option gets an indexed image looked up by "division_id=" plus
                // the option key.
                var list_of_groups = valid_rows.GroupBy(row => row.GetDivision().ToOption(), row => row).ToList();
                foreach (var entry in list_of_groups)
                {
                    OptionExtensions.AddIndexedImage(_wrapper, entry.Key, "rmd_theme", "division_id=" + (string)entry.Key.Key, null);
                }
                // CustomFinalOptions come first, then the divisions sorted by title.
                options = CustomFinalOptions.Concat(
                    list_of_groups.Select(ToOption).OrderBy(o => o.Title));
            }
            else if (state.Name == "group")
            {
                // Division ids are compared as plain decimal strings; id 12 becomes "12" and
                // matches values["division"] == "12". An id of 0 becomes null and never matches.
                options = valid_rows
                    .Where(row => (row.type_rmd_space_division_id.NullIfZero())?.ToString("D") == values["division"])
                    .GroupBy(row => row.type_rmd_space_group, row => row)
                    .Select(ToOption)
                    .OrderBy(o => o.Title);
            }
            else if (state.Name == "group_sub")
            {
                // Like the group state, with the chosen group also required to match.
                options = valid_rows
                    .Where(row => (row.type_rmd_space_division_id.NullIfZero())?.ToString("D") == values["division"] && row.type_rmd_space_group.NullIfZero() == values["group"])
                    .GroupBy(row => row.type_rmd_space_group_sub, row => row)
                    .Select(ToOption)
                    .OrderBy(o => o.Title);
            }
            else if (state.Name == "rmd_space")
            {
                Log.Debug("FilterOptions: {0}", values.ToJson());
                // The last state gives one short-text option per type row rather than a grouping.
                options = valid_rows
                    .Where(row => (row.type_rmd_space_division_id.NullIfZero())?.ToString("D") == values["division"] && row.type_rmd_space_group.NullIfZero() == values["group"] && row.type_rmd_space_group_sub.NullIfZero() == values["group_sub"])
                    .Select(r => ToOption(r))
                    .OrderBy(o => o.Title);
            }
            else
            {
                options = new Option[] { };
            }
            return options.ToImmutableArray();
        }

        /// <summary>
        /// Matches the chosen id string against each row's id; id 0 never matches. A miss returns
        /// null, which HandleFinalModelSelectedAsync ignores.
        /// </summary>
        protected override ListTypeRmdSpaceModel GetSelection(Dictionary<string, string> values)
        {
            return data
                .FirstOrDefault(row => (row.id.NullIfZero())?.ToString("D") == values["rmd_space"]);
        }

        public override async Task HandleFinalModelSelectedAsync(ListTypeRmdSpaceModel result)
        {
            if (result == null)
                return;

            Log.Debug("OnResult: {0}", result);

            // The division is copied with the type so the edit page gets both ids from the same
            // row.
            rmd_space.rmd_space_type_rmd_space_id = result.id;
            rmd_space.rmd_space_division_id = result.type_rmd_space_division_id;
            if (pageToReturnTo != null)
            {
                // History entries of the target page's type are removed before navigating to it.
                await _window_context.GetNavigation().DeleteFromHistoryAsync(pageToReturnTo.GetType());
                _window_context.GetNavigation().NavigateTo(pageToReturnTo);

            }
            else
            {
                await _window_context.GetNavigation().DeleteFromHistoryAsync(typeof(RmdSpaceEditPage));
                _window_context.GetNavigation().NavigateTo(new RmdSpaceEditPage(_window_context, mode, rmd_space));
            }
        }

        /// <summary>
        /// Text is lower-cased and split on space, comma and semicolon, with blanks dropped; "Wall,
        /// shelf" becomes ["wall", "shelf"]. Rows ranking above zero are returned best first as
        /// long-text options. The query is lazy, so it runs when the caller enumerates it.
        /// </summary>
        public override Task<IEnumerable<Option>> Search(String search_text)
        {
            var search_terms = search_text.ToLowerInvariant().Split(' ', ',', ';').Where(s => !String.IsNullOrWhiteSpace(s)).ToArray();
            var search_options = GetSearchOptions();

            return Task.FromResult(
                data
                .Select(row => { var ranking = row.SearchRanking(search_terms, search_options); return ranking > 0 ? new { row, ranking } : null; })
                .Where(x => x != null)
                .OrderByDescending(x => x.ranking)
                .Select(x => ToOption(x.row, true))
                );
        }

        /// <summary>
        /// Any exception, including a failed cast of the option key, is logged and shown in a
        /// message box instead of being thrown.
        /// </summary>
        public override async Task HandleSearchResultSelectedAsync(Option option)
        {
            try
            {
                // Search sets the type id and, as in the step-by-step path, copies its division.
                rmd_space.rmd_space_type_rmd_space_id = (RowIdentifier)option.Key;
                // The type row is looked up in data; if it is missing, the type id stays set but
                // the division is left unchanged.
                var selected_type = data.FirstOrDefault(row => Equals(row.id, rmd_space.rmd_space_type_rmd_space_id));
                if (selected_type != null)
                    rmd_space.rmd_space_division_id = selected_type.type_rmd_space_division_id;
                if (pageToReturnTo != null)
                {
                    await _window_context.GetNavigation().DeleteFromHistoryAsync(pageToReturnTo.GetType());
                    _window_context.GetNavigation().NavigateTo(pageToReturnTo);
                }
                else
                {
                    await _window_context.GetNavigation().DeleteFromHistoryAsync(typeof(RmdSpaceEditPage));
                    _window_context.GetNavigation().NavigateTo(new RmdSpaceEditPage(_window_context, mode, rmd_space));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, String.Format("Fehler beim Einbuchen des neuen Spaces in den Shop:\n\n{0}", ex));
            }
        }



        /// <summary>
        /// Copies shop and user ids from the held model onto result and opens it. Insert mode is
        /// used when the id is 0 or less or the serial is blank, otherwise Update. E.g. id 0 opens
        /// in Insert; id 5 with serial "A1" opens in Update. A null result shows a message box
        /// instead.
        /// </summary>
        public void AssignToShopAndOpen(RmdSpaceModel result)
        {
            if (result != null)
            {
                Log.Debug("assign new shop to search result: {0}", rmd_space?.rmd_space_shop_id);

                result.rmd_space_shop_id = rmd_space.rmd_space_shop_id;
                result.rmd_space_user_id = rmd_space.rmd_space_user_id;
                if (result != null)
                {
                    _window_context.GetNavigation().NavigateTo(
                        new RmdSpaceEditPage(_window_context, result.id <= 0 || string.IsNullOrWhiteSpace(result.rmd_space_serial) ? EditPageMode.Insert : EditPageMode.Update, result));
                }
            }
            else
            {
                Dialogs.OpenMessageBox(_window_context, "#rmd_space not found".Translate());
            }
        }

        /// <summary>
        /// Search results use the long text and the step-by-step states use the short text. The
        /// image falls back to the empty-image asset when the guid finds no file.
        /// </summary>
        Option ToOption(ListTypeRmdSpaceModel row, bool longText = false)
        {
            Option option;
            if (longText)
            {
                option = row.ToOptionLong();
            }
            else
            {
                option = row.ToOptionShort();
            }
            OptionExtensions.AddImageByGuid<FileModel>(_wrapper, option, row.type_rmd_space_file_guid, AssetsSyvonex.IMAGE_EMPTY);
            option.AddColor(row.type_rmd_space_bg_color);
            return option;
        }
        /// <summary>
        /// The group or sub-group option is titled by its key. It gets the image guids of all its
        /// rows and one color per row.
        /// </summary>
        Option ToOption(IGrouping<string, ListTypeRmdSpaceModel> grouping)
        {
            Option option = Option.FromString(grouping.Key);
            OptionExtensions.AddImageByGuid<FileModel>(_wrapper, option, grouping.Select(row => row.type_rmd_space_file_guid).ToArray(), AssetsSyvonex.IMAGE_EMPTY);
            foreach (var entry in grouping)
            {
                option.AddColor(entry.type_rmd_space_bg_color);
            }
            return option;
        }
        /// <summary>
        /// The key is already the division's Option, so only images from its rows' guids are added.
        /// </summary>
        Option ToOption(IGrouping<Option, ListTypeRmdSpaceModel> grouping)
        {
            Option option = grouping.Key;
            OptionExtensions.AddImageByGuid<FileModel>(_wrapper, option, grouping.Select(row => row.type_rmd_space_file_guid), AssetsSyvonex.IMAGE_EMPTY);
            return option;
        }
    }

    [DefaultPagePermissionsAttribute("rmd-appuser")]
    public sealed class RmdTypeSpaceSelectPage : SelectPage<RmdTypeSpaceSelectOptions, ListTypeRmdSpaceModel>
    {
        public RmdTypeSpaceSelectPage(IWindowContext window_context, RmdTypeSpaceSelectOptions options)
            : base(window_context, options, true)
        {
            // A failure setting the placeholder is logged and shown, so the page is still
            // constructed.
            try
            {
                _searchbar.Placeholder = "#search";
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, ex);
            }
        }
    }

}
