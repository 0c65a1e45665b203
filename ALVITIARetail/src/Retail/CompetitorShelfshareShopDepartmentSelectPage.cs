/*
 * Shows the departments of one shop as a list. Choosing one opens
 * CompetitorShelfshareCreateListPage for that shop and department. The rows come from
 * ShopDepartmentService, queried by the shop's server_id and id, and the menu is the shop menu.
 * The page has no "new" button and no search.
 */
using ALVITIA.Framework;
using ALVITIA.Forms;

namespace ALVITIA.Retail
{
    [ALVITIA.Forms.DefaultPagePermissions("competitor-appuser")]
    public class CompetitorShelfshareShopDepartmentSelectPage : ALVITIA.Framework.ListPage
    {
        /// <summary>
        /// Can be null. In that case no departments are queried and the list is built from a null
        /// collection.
        /// </summary>
        readonly ALVITIA.Models.ShopModel _shop;

        public CompetitorShelfshareShopDepartmentSelectPage(
            ALVITIA.Forms.IWindowContext window_context,
            ALVITIA.Models.ShopModel shop)
            : base(
                  window_context,
                  "#competitor shelfshares shop_department select title",
                  DatabaseSchema.Tables.GetTableName(typeof(ALVITIA.Models.ShopDepartmentModel)))
        {
            _shop = shop;
        }

        protected override bool _shouldShowButtonNew() => false;

        protected override System.Threading.Tasks.Task<string> _getTextNoResultsFoundAsync()
        {
            return System.Threading.Tasks.Task.FromResult("#no shop_departments found!");
        }

        public override async System.Threading.Tasks.Task<ALVITIA.Forms.MenuDefinition> GetMenuAsync()
        {
            return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
        }

        protected override bool _viewValue(Item item, out System.Type page_type, out System.Func<ALVITIA.Forms.BasePageControl> page_func)
        {
            // The base class gets the first chance to handle the item. Only items it declines fall
            // through to the department case.
            if (base._viewValue(item, out page_type, out page_func))
            {
                return true;
            }

            if (item is TableItem<ALVITIA.Models.ShopDepartmentModel> itemShopDepartment)
            {
                page_type = typeof(CompetitorShelfshareCreateListPage);
                // The factory captures the shop and the chosen department's payload. The page is
                // constructed only when the factory is invoked.
                page_func = () => { return new CompetitorShelfshareCreateListPage(_window_context, _shop, itemShopDepartment.Payload); };
                return true;
            }

            return false;
        }

        protected override bool _customValue(string type, Item item, out System.Type page_type, out System.Func<ALVITIA.Forms.BasePageControl> page_func)
        {
            // No custom actions are added here; all of them go to the base class.
            return base._customValue(type, item, out page_type, out page_func);
        }

        protected override async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<Item>> _updateListInternalAsync()
        {
            System.Collections.Generic.IReadOnlyList<ALVITIA.Models.ShopDepartmentModel> shop_departments = null;
            if (_shop != null)
            {
                // A shop is identified by the pair of server_id and id, so both must be passed.
                shop_departments = Wrapper.Get<ShopDepartmentService>().GetByShopID(_shop.server_id, _shop.id);
            }

            return ListItemHelper.UnWrapList(shop_departments);
        }

        protected override bool _isSearchEnabled => false;
    }
}
