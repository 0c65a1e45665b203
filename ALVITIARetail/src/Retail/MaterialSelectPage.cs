/*
 * Turns the material list into a picker. Viewing a row, or running any custom action on it, raises
 * MaterialSelected with that row's material. The base list's items are reused with custom icons
 * turned off, and the new button is hidden.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.Barcode;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.AppFramework;

namespace ALVITIA.Retail {
    public class MaterialSelectPage : MaterialListPage {

        /// <summary>
        /// Public delegate field; when no handler is attached, SendSelected raises nothing.
        /// </summary>
        public EventHandler<MaterialModel> MaterialSelected;

        public MaterialSelectPage(IWindowContext window_context, ShopModel shop) :
        base(window_context, shop) {
        }

        protected override bool _shouldShowButtonNew() {
            return false;
        }

        /// <summary>
        /// Only rows that cast to TableItem&lt;MaterialModel&gt; with a non-null Payload raise the
        /// event. Either way this returns false with both page outputs null.
        /// </summary>
        protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func) {
            var typed_item = item as TableItem<MaterialModel>;
            if (typed_item?.Payload != null) {
                SendSelected(typed_item.Payload);
            }
            page_type = null;
            page_func = null;
            return false;
        }

        /// <summary>
        /// The action type string is ignored, so every custom action behaves like a view.
        /// </summary>
        protected override bool _customValue(string type, Item item, out Type page_type, out Func<BasePageControl> page_func) {
            var typed_item = item as TableItem<MaterialModel>;
            if (typed_item?.Payload != null) {
                SendSelected(typed_item.Payload);
            }
            page_type = null;
            page_func = null;
            return false;
        }

        void SendSelected(MaterialModel material) {
            this.MaterialSelected?.Invoke(this, material);
        }

        /// <summary>
        /// Awaits the base list first, then sets DisableCustomIconsFlag to true on each item before
        /// returning the same list.
        /// </summary>
        protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync() {
            var common = await base._updateListInternalAsync();

            foreach(var item in common) {
                item.SetParam(ItemLayout.DisableCustomIconsFlag, true);
            }

            return common;
        }
    }
}
