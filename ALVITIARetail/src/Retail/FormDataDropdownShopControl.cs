/*
 * Shows a shop reference field as a select box whose label comes from the ShopService record for
 * the stored id. The custom command opens ShopSelectPage, and a picked shop closes it, updates the
 * shown option, writes the shop id to the row and reapplies the form rules.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public class FormDataDropdownShopControl : SelectBox, IPermissionsDisable
    {
        private readonly IFormEntity _row;
        private readonly IFormData _form_data;
        private readonly IField _field;

        static readonly Dictionary<string, LazyCommonList> _lists = new Dictionary<string, LazyCommonList>();

        public FormDataDropdownShopControl(
            IWindowContext window_context,
            IFormEntity row,
            IFormData form_data,
            IField field,
            IFormRuleViewCollection view_collection)
            : base(window_context)
        {
            _row = row;
            _form_data = form_data;
            _field = field;

            StyleId = field.field_name;

            var shop_id = row.GetString(field);
            // An empty stored id, or one that NullIfZero reduces to null or empty, shows the empty
            // option and skips any shop lookup.
            if (string.IsNullOrEmpty(shop_id.NullIfZero()))
            {
                this.SelectedOption = Option.EmptyOption;
            }
            else
            {
                // The shop is looked up with the row's server_id and the stored string parsed as a
                // long.
                var shop = this.Wrapper.Get<ShopService>().GetById(row.server_id, (RowIdentifier)shop_id.ToLong());

                this.SelectedOption = ALVITIA.DatabaseSchema.Table.ToOptionLong(shop);
            }

            // view_collection is not stored in a field and is reached only through this closure.
            this.CustomCommand = new Command(() =>
            {
                var page = new ShopSelectPage(_window_context);

                page.ShopSelected += async (sender, e) =>
                {
                    var selected_shop = e.NewShop;
                    Log.Debug($"selected_shop: {selected_shop}");

                    // A null selection is ignored and the selection page stays open.
                    if (selected_shop != null)
                    {
                        // The page is closed first, and then the displayed option and the row
                        // value change to the picked shop.
                        _window_context.GetNavigation().NavigateBack();
                        this.SelectedOption = ALVITIA.DatabaseSchema.Table.ToOptionLong(selected_shop);
                        // The row keeps the shop id as a string, and the rules are reapplied only
                        // after this write.
                        row.SetString(field, selected_shop.id.ToString());
                        await view_collection.TriggerApplyRulesAsync();
                    }
                };

                _window_context.GetNavigation().NavigateTo(page);
            });
        }
    }
}
