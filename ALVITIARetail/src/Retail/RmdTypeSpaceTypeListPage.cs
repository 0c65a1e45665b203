/*
 * A list page for one shop that shows three fixed space types instead of database rows. Choosing a
 * type opens an RmdSpaceListPage for the same shop, given that type's key. The page has no New
 * button and no search, and it reuses the shop's menu.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.Immutable;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms.Extensions;
using ALVITIA.Standard;
using ALVITIA.DatabaseQueries.Extensions;

namespace ALVITIA.Retail
{
    public class RmdTypeSpaceTypeListPage : ListPage
    {
        readonly ShopModel _shop;



        public RmdTypeSpaceTypeListPage(IWindowContext window_context, ShopModel shop)
            : base(window_context, "#rmd_spaces", Tables.GetTableName(typeof(RmdSpaceModel)))
        {
            _shop = shop;
        }



        protected override bool _shouldShowButtonNew()
        {
            return false;
        }



        /// <summary>
        /// The message goes back as is, without a Translate call here.
        /// </summary>
        protected override Task<string> _getTextNoResultsFoundAsync()
        {
            return Task.FromResult("#no rmd_spaces found!");
        }



        public override async Task<MenuDefinition> GetMenuAsync()
        {
            return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
        }



        protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            // The base class gets the first chance to handle the item. Only when it declines and
            // the item is an Option does the selection route to the space list.
            var result = base._viewValue(item, out page_type, out page_func);

            if (result == false)
            {
                var option = item as Option;

                if (option != null)
                {
                    page_type = typeof(RmdSpaceListPage);

                    page_func = () =>
                    {
                        // option.Key holds one of the strings set in _updateListInternalAsync:
                        // POSTOOL, SIS or OTHER.
                        return new RmdSpaceListPage(_window_context, _shop, (string)option.Key);
                    };

                    result = true;
                }
            }

            return result;
        }



        protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
        {
            IReadOnlyList<Item> result = null;

            // Without a shop the list is null rather than empty. With a shop, the same three
            // options are always returned.
            if (_shop != null)
            {
                result = new[]
                {
                    Option.From("POSTOOL", "#type_rmd_space_type postool"),
                    Option.From("SIS", "#type_rmd_space_type sis"),
                    Option.From("OTHER", "#type_rmd_space_type other")
                }.ToImmutableArray();
            }

            return result;
        }



        protected override bool _isSearchEnabled => false;
    }
}
