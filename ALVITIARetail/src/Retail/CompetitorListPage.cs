/*
 * Shows one shop's competitor entries, optionally narrowed to one shop department.
 * `_updateListInternalAsync` loads the shop's competitors with no pickup time and groups them by
 * department, newest `stime` first. It attaches to each item the matching SIS, POS tool and POP
 * material records that also have no pickup time. The view and custom hooks defer to the base
 * class first; they and the create hook use the shop and department set in the constructor to open
 * the type-select, children list or edit page.
 */
namespace ALVITIA.Retail
{
    using Collections;
    using ALVITIA.DatabaseSchema;
    using ALVITIA.Forms;
    using ALVITIA.Framework;
    using ALVITIA.Models;
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using static ALVITIA.DatabaseSchema.Tables;

    [DefaultPagePermissions("competitor-appuser")]
    public class CompetitorListPage : ListPage
    {
        private readonly ShopModel _shop;
        /// <summary>
        /// Stays null when the two-argument constructor is used; then every department group is
        /// listed and the type-select page gets no preselected department.
        /// </summary>
        private readonly ShopDepartmentModel _shop_department_preselected;

        public CompetitorListPage(
            IWindowContext window_context, ShopModel shop) :
            base(window_context, "#competitors", GetTableName(typeof(CompetitorModel)))
        {
            _shop = shop;
        }

        public CompetitorListPage(
            IWindowContext window_context, 
            ShopModel shop,
            ShopDepartmentModel shop_department) :
            base(window_context, "#competitors", GetTableName(typeof(CompetitorModel)))
        {
            _shop = shop;
            _shop_department_preselected = shop_department;
        }

        public override async Task<MenuDefinition> GetMenuAsync()
        {
            // The page uses the shop's menu rather than a competitor-specific one.
            return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
        }

        protected override Task<string> _getTextNoResultsFoundAsync()
        {
            return Task.FromResult("#no competitors found!");
        }

        /// <summary>
        /// Ignores `what` and always returns true, so creation always opens the type-select page
        /// pre-filled with the shop's server id, the shop and the preselected department.
        /// </summary>
        protected override bool _createValue(string what, out Type page_type, out Func<BasePageControl> page_func)
        {
            page_type = typeof(TypeCompetitorSelectPage);
            page_func = () => new TypeCompetitorSelectPage(_window_context, 
                new TypeCompetitorSelectOptions(
                    _window_context, 
                    _shop.server_id, 
                    _shop,
                    _shop_department_preselected,
                    null,
                    null,
                    null
                    ));
            return true;
        }

        protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            // Base handling wins; the children list opens only when the base declines and the item
            // wraps a `CompetitorModel`.
            var ret = base._viewValue(item, out page_type, out page_func);
            if (!ret)
            {
                var itemCompetitor = item as TableItem<CompetitorModel>;
                if (itemCompetitor != null)
                {
                    page_type = typeof(CompetitorChildrenListPage);
                    page_func = () => new CompetitorChildrenListPage(_window_context, _shop, itemCompetitor.Payload);
                    ret = true;
                }
            }
            return ret;
        }

        protected override bool _customValue(string type, Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            // Same order as `_viewValue`: only a competitor item the base does not handle opens
            // `CompetitorEditPage` in Edit mode.
            var ret = base._customValue(type, item, out page_type, out page_func);
            if (!ret)
            {
                var itemCompetitor = item as TableItem<CompetitorModel>;
                if (itemCompetitor != null)
                {
                    page_type = typeof(CompetitorEditPage);
                    page_func = () => new CompetitorEditPage(_window_context, EditPageMode.Edit, itemCompetitor.Payload, true, true);
                    ret = true;
                }
            }
            return ret;
        }

        protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
        {
            // With no shop there is nothing to query, so the list is empty rather than an error.
            if (_shop == null)
                return new List<Item>();


            var competitors = _wrapper.Get<CompetitorService>().GetByShopID(_shop.server_id, _shop.id).
                Where(c => c.competitor_time_pickup.IsNull());
            // Each related set is materialized once, so the per-competitor `Where` calls inside
            // the loop scan these arrays.
            var competitor_siss = _wrapper.Get<CompetitorSisService>().GetBy(c => c.competitor_sis_shop_id == _shop.id).
                Where(c => c.competitor_sis_time_pickup.IsNull()).ToImmutableArray();
            var competitor_postools = _wrapper.Get<CompetitorPostoolService>().GetBy(c => c.competitor_postool_shop_id == _shop.id).
                Where(c => c.competitor_postool_time_pickup.IsNull()).ToImmutableArray();
            var competitor_popmaterials = _wrapper.Get<CompetitorPopmaterialService>().GetBy(c => c.competitor_popmaterial_shop_id == _shop.id).
                Where(c => c.competitor_popmaterial_time_pickup.IsNull()).ToImmutableArray();

            var groups = new List<Grouping<ShopDepartmentModel, Item>>();
            // Sorting before `GroupBy` keeps items newest-first within each department, and groups
            // appear in order of their newest competitor.
            var competitors_grouped_by_department = competitors.OrderByDescending(c => c.stime).GroupBy(c => c.competitor_shop_department_id);
            foreach (var group in competitors_grouped_by_department)
            {
                var shop_department_id = group.Key;
                var shop_department = _wrapper.Get<ShopDepartmentService>().GetById(_shop.server_id, shop_department_id);
                // An unknown department with a positive id gets a placeholder titled with the
                // translated label plus the id, e.g. id 7 gives the label followed by "7". An id
                // of zero or less keeps a null key.
                if (shop_department == null && shop_department_id > 0)
                {
                    shop_department = new ShopDepartmentModel(TableInstance.FromExisting(_wrapper, _shop.server_id, shop_department_id))
                    {
                        shop_department_title = "#shop_department ".Translate() + shop_department_id.ToString()
                    };
                }
                // The department lookup above runs even for groups this filter then skips.
                if (_shop_department_preselected == null || _shop_department_preselected.id == shop_department_id)
                    groups.Add(new Grouping<ShopDepartmentModel, Item>(shop_department, group.Select(c =>
                    {
                        var itemCompetitor = new TableItem<CompetitorModel>(c);
                        // Each competitor item carries the arrays of its own SIS, POS tool and POP
                        // material records, matched on the competitor id.
                        itemCompetitor.SetParam(competitor_siss.Where(s => s.competitor_sis_competitor_id == c.id).ToArray());
                        itemCompetitor.SetParam(competitor_postools.Where(s => s.competitor_postool_competitor_id == c.id).ToArray());
                        itemCompetitor.SetParam(competitor_popmaterials.Where(s => s.competitor_popmaterial_competitor_id == c.id).ToArray());
                        return itemCompetitor as Item;
                    })));
            }

            // The department groups go to `ListItemHelper` to build the list the page displays.
            return ListItemHelper.UnWrapGroupedList<ShopDepartmentModel>(groups);
        }

        /// <summary>
        /// Search is turned off for this list.
        /// </summary>
        protected override bool _isSearchEnabled => false;
    }
}
