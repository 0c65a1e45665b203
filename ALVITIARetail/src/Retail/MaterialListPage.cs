/*
 * Lists a shop's materials grouped under each postool, with the postool groups placed under
 * division headers, and opens material editing or material creation from the list. _updateList
 * builds the whole item list from the shop service: the normal refresh calls it with false, and
 * the custom search calls it with true and caches the result in dataForSearch until the search is
 * cleared. Tapping a postool header toggles its id in _visible_postool_ids and starts a refresh.
 * _isGroupVisible reads that set both while building groups and when reporting whether a header is
 * expanded. With a preselected postool, only that postool's materials are kept, and a layout
 * rendering or an admin message may be put at the top.
 */
using ALVITIA.AppFramework.Translation;
using ALVITIA.Collections;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Logging;
using ALVITIA.Retail.Ui.PostoolUiModel;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions("material-appuser")]
    public class MaterialListPage : GroupedListPage, IGroupedHeaderTapHandler
    {
        protected readonly ShopModel _shop;
        /// <summary>
        /// Null when the two-argument constructor is used; when set, it limits the list to this
        /// postool, forces its group visible and is passed to the material creation page.
        /// </summary>
        private readonly PostoolModel _postool_preselected;

        /// <summary>
        /// Collects the id of every postool seen across refreshes and is only ever unioned, so a
        /// postool that later disappears still counts toward the two-or-more checks.
        /// </summary>
        private ImmutableHashSet<RowIdentifier> _all_postool_ids = ImmutableHashSet<RowIdentifier>.Empty;
        /// <summary>
        /// Ids of the postool groups the user has expanded; it starts empty, so with two or more
        /// postools every group starts collapsed.
        /// </summary>
        private ImmutableHashSet<RowIdentifier> _visible_postool_ids = ImmutableHashSet<RowIdentifier>.Empty;

        /// <summary>
        /// Cached list built in search mode; null means the next custom search rebuilds it.
        /// </summary>
        protected IReadOnlyList<Item> dataForSearch;

        public MaterialListPage(IWindowContext window_context, ShopModel shop)
            : base(window_context, "#materials", Tables.GetTableName(typeof(MaterialModel)))
        {
            _shop = shop;
        
            // A failure while building the barcode pickup button is logged, and the page still
            // opens without it. It is built once the list control (with its FAB container) exists.
            Initialize.Add(1, new Action(() => {
            try
            {
                var fab_push_to_pickup_barcode = new FloatingActionButtonControl(_window_context)
                {
                    AutomationId = "button-pickup-barcode",
                    StyleId = "button-pickup-barcode",
                    FontIcon = AssetsSyvonex.FONT_ICON_FORMAT_ALIGN_LEFT_WHITE,
                    ColorNormal = AppStyle.DefaultFloatingActionButtonColor,
                    ColorPressed = Color.FromHex("#0086cc"),
                    ColorRipple = Color.FromHex("#0086cc"),
                    ClickedCommand = new Command(o => window_context.GetNavigation().NavigateTo(new MaterialMassPickupPage(window_context, _shop))),
                    Size = Device.Idiom == TargetIdiom.Tablet ? FloatingActionButtonSize.Mini : FloatingActionButtonSize.Normal
                };

                _fab_container.AddFab(fab_push_to_pickup_barcode);
            }
            catch (Exception e)
            {
                Log.Error($"Error while creating the FAB: {e}");
            }
            }));
        }

        /// <summary>
        /// Unlike the two-argument constructor, this one registers no barcode pickup button.
        /// </summary>
        public MaterialListPage(IWindowContext window_context, ShopModel shop, PostoolModel postool)
            : base(window_context, "#materials", Tables.GetTableName(typeof(MaterialModel)))
        {
            _shop = shop;
            _postool_preselected = postool;
        }

        public override async Task<MenuDefinition> GetMenuAsync()
        {
            return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
        }

        protected override Task<string> _getTextNoResultsFoundAsync()
        {
            return Task.FromResult("#no materials found!");
        }

        protected override bool _createValue(string what, out Type page_type, out Func<BasePageControl> page_func)
        {
            page_type = typeof(TypeMaterialSelectPage);
            // The creation page receives the shop, its server id and the preselected postool,
            // which may be null.
            page_func = () => new TypeMaterialSelectPage(_window_context, new TypeMaterialSelectOptions(_window_context, _shop.server_id, _shop, _postool_preselected, null, null));
            return true;
        }

        protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            // Base handling takes priority; only when it declines is a page chosen from the item's
            // type.
            var result = base._viewValue(item, out page_type, out page_func);

            if (!result)
            {
                if (item is TableItem<MaterialModel> itemMaterial)
                {
                    page_type = typeof(MaterialEditPage);
                    page_func = () => new MaterialEditPage(_window_context, EditPageMode.EDIT, itemMaterial.Payload);
                    result = true;
                }
                else if (item is NonTableItem<PostoolLayoutRendering>)
                {
                    // Rendering items count as handled but supply no page type or factory.
                    page_type = null;
                    page_func = null;
                    result = true;
                }
            }

            return result;
        }

        protected override bool _customValue(string type, Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            // Same type dispatch as _viewValue; the type argument is only passed on to the base
            // call.
            var result = base._customValue(type, item, out page_type, out page_func);

            if (!result)
            {
                if (item is TableItem<MaterialModel> itemMaterial)
                {
                    page_type = typeof(MaterialEditPage);
                    page_func = () => new MaterialEditPage(_window_context, EditPageMode.EDIT, itemMaterial.Payload);
                    result = true;
                }
                else if (item is NonTableItem<PostoolLayoutRendering>)
                {
                    page_type = null;
                    page_func = null;
                    result = true;
                }
            }

            return result;
        }

        protected override bool _isCustomSearchEnabled => true;

        protected override async Task<IReadOnlyList<Item>> _customSearchInternalAsync(string[] search_terms)
        {
            // Search terms are not used here: the first search builds the full list in search
            // mode, where every group is filled regardless of collapse, and later searches reuse
            // it until _customSearchClear resets the cache.
            return dataForSearch ?? (dataForSearch = _updateList(true));
        }

        protected override void _customSearchClear()
        {
            dataForSearch = null;
        }

        protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
        {
            return _updateList(false);
        }

        /// <summary>
        /// Subclasses can drop or change postool groups here before the list is built; this version
        /// returns the input unchanged.
        /// </summary>
        protected virtual IReadOnlyDictionary<PostoolModel, List<MaterialModel>> _filterData(IReadOnlyDictionary<PostoolModel, List<MaterialModel>> data)
        {
            return data;
        }

        private IReadOnlyList<Item> _updateList(bool doCustomSearch)
        {
            // With no shop, the result is null rather than an empty list.
            if (_shop == null) return null;

            // Each service value is a tuple, and only its second element, the material list, is
            // kept for each postool.
            var data = _filterData(Wrapper.Get<ShopService>().GetPostoolsAndProductsAndMaterials(_shop.server_id, _shop.id)
                .ToDictionarySafe(kvp => kvp.Key, kvp => kvp.Value.Item2));

            var groups = new List<Grouping<PostoolModel, Item>>();

            // Ids are added before the preselection filter below, so every postool of the shop
            // counts.
            _all_postool_ids = _all_postool_ids.Union(data.Keys.Select(k => (RowIdentifier)k.id));

            foreach (var key in data.Keys)
            {
                if (_postool_preselected != null)
                {
                    if (key.id != _postool_preselected.id) continue;
                }

                var materials = data[key];

                // The postool models are changed in place so their headers show a material count
                // and both buttons, with the product count and stock name cleared.
                key._count_products = null;
                key._count_materials = materials.Count;

                key._show_button_products = true;
                key._show_button_materials = true;
                key._stock_name = null;

                // A collapsed or empty group still gets its header plus a small spacer, so it can
                // be tapped open; search mode ignores collapse.
                if (_isGroupVisible(key) || doCustomSearch)
                {
                    if (materials.Count > 0)
                    {
                        groups.Add(new Grouping<PostoolModel, Item>(key, materials
                            .OrderBy(p => p.ToLabelLong("null"))
                            .Select(p => new TableItem<MaterialModel>(p))));
                    }
                    else
                    {
                        groups.Add(new Grouping<PostoolModel, Item>(key, new SpecialListItem.EmptySpaceSmall()));
                    }
                }
                else
                {
                    groups.Add(new Grouping<PostoolModel, Item>(key, new SpecialListItem.EmptySpaceSmall()));
                }
            }

            // Groups are ordered by division text, then by parent postool id from high to low,
            // then by postool id. For example, with parents 5 and 0 in one division, the group
            // with parent 5 comes first, and groups without a parent sort last.
            groups = groups
                .OrderBy(g => g.Key?.GetDivision().ToString() ?? string.Empty)
                .ThenByDescending(g => g.Key?.parent_postool_id ?? 0)
                .ThenBy(g => g.Key?.id ?? 0)
                .ToList();

            var result = ListItemHelper.UnWrapGroupedList(groups);

            // insert department header
            var list = new List<Item>();
            // Starting from -1 makes the first postool header, whose division id differs from it,
            // open a division header.
            RowIdentifier last_department_id = (RowIdentifier)(-1L);

            foreach (var item in result)
            {
                if (item is HeaderItem<PostoolModel> header)
                {
                    // A header is expandable only when at least two postools have been seen and
                    // its group has materials. In a one-postool shop, no header is expandable and
                    // _isGroupVisible shows the group anyway.
                    var isGroupNotEmpty = data.TryGetValue(header.Payload, out var materials) && materials.Count > 0;

                    header.IsExpandLogicEnabled = _all_postool_ids.Count >= 2 && isGroupNotEmpty;

                    var department_id = header.Payload.GetDivision().division_id;

                    // Division headers are inserted only when the division changes between
                    // consecutive postool headers, which relies on the division sort above keeping
                    // a division's postools together; the large spacer is left out before the
                    // first division.
                    if (department_id != last_department_id)
                    {
                        if (list.Count > 0)
                        {
                            list.Add(new SpecialListItem.EmptySpaceLarge());
                        }

                        list.Add(new HeaderItem<Division>(header.Payload.GetDivision()));
                        list.Add(new SpecialListItem.EmptySpaceMedium());
                        last_department_id = department_id;
                    }
                }

                list.Add(item);
            }

            result = list;

            // In search mode no header expands or is searchable, and the levels mark divisions as
            // 1 and postools as 2.
            if (doCustomSearch)
            {
                foreach (var item in result)
                {
                    if (item is IHeaderItem header)
                    {
                        header.IsExpandLogicEnabled = false;
                        header.IsSearchable = ItemSearchability.FALSE;

                        if (header is HeaderItem<Division>) header.HeaderLevel = 1;
                        else if (header is HeaderItem<PostoolModel>) header.HeaderLevel = 2;
                    }
                }
            }

            if (_postool_preselected != null)
            {
                // With a preselected postool, headers and spacers are dropped, leaving only
                // material items.
                result.RemoveAll(i => !(i.Payload is MaterialModel));

                // Takes the most recent layout of the preselected postool among those with history
                // or current status.
                var postool_layout = Wrapper.Get<PostoolLayoutService>().GetMostRecentLayout(_postool_preselected, PostoolGuidelineStatus.HISTORY | PostoolGuidelineStatus.CURRENT);

                Log.Debug($"postool_layout: {postool_layout?.id}");

                if (postool_layout != null)
                {
                    var rendering_guids = ImmutableArray<string>.Empty;

                    Log.Debug($"rendering_guids: {rendering_guids.ToJson(true)}");

                    if (rendering_guids.Length > 0)
                    {
                        var data_postool = new PostoolLayoutRendering(_postool_preselected);

                        result.Insert(0, new NonTableItem<PostoolLayoutRendering>(data_postool));
                    }
                    else if (_wrapper.AuthenticationDetails.CurrentUser.HasRole("root", "app-admin", "app-debug"))
                    {
                        // Only users with the root, app-admin or app-debug role see this message,
                        // at the top of the list.
                        result.Insert(0, new SpecialListItem.Message { Payload = $"ADMIN: No renderings found for postool_layout_id = {postool_layout.id}" });
                    }
                }
                else if (_wrapper.AuthenticationDetails.CurrentUser.HasRole("root", "app-admin", "app-debug"))
                {
                    // The same roles see which postool type and layout type ids found no layout.
                    result.Insert(0, new SpecialListItem.Message { Payload = $"ADMIN: No postool_layout found for type_postool_id = {_postool_preselected.type_postool_id}, type_postool_layout_id = {_postool_preselected.type_postool_layout_id}" });
                }
            }

            return result;
        }

        /// <summary>
        /// A preselected postool, or a shop where at most one postool has been seen, is always
        /// visible; otherwise a group is visible only if its id was expanded, and a null key gives
        /// false.
        /// </summary>
        protected virtual bool _isGroupVisible(PostoolModel key)
        {
            if (_postool_preselected != null)
            {
                return true;
            }

            if (_all_postool_ids.Count <= 1)
            {
                return true;
            }

            var result = key != null && _visible_postool_ids.Contains(key.id);

            Log.Debug($"isGroupVisible: key = {key} => {result}");

            return result;
        }

        protected override void _onHeaderTapped(IHeaderItem item)
        {
            Log.Debug($"OnHeaderTapped: item = {item}");

            if (item.Payload is PostoolModel key)
            {
                if (_visible_postool_ids.Contains(key.id))
                {
                    // The set is immutable, so each toggle reassigns the field.
                    _visible_postool_ids = _visible_postool_ids.Remove(key.id);
                    Log.Debug($"OnHeaderTapped: Remove: key.id = {key.id}");
                }
                else
                {
                    _visible_postool_ids = _visible_postool_ids.Add(key.id);
                    Log.Debug($"OnHeaderTapped: Add: key.id = {key.id}");
                }

                // The refresh is not awaited, so the tap returns before the list is rebuilt.
                Tasks.Forget(TriggerUpdateListAsync());
            }
        }

        protected override bool _isHeaderExpanded(IHeaderItem item)
        {
            var key = item.Payload as PostoolModel;
            // Headers without a postool payload yield a null key and count as collapsed, unless a
            // postool is preselected or at most one postool has been seen.
            return _isGroupVisible(key);
        }

        protected override bool _isSearchEnabled => true;
    }
}
