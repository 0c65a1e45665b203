/*
 * Lists a shop's inquiries, split into an open group and a finished group, and opens an edit page
 * to create or view one. The shop passed to the constructor sets the menu, the query and the
 * defaults of new inquiries. The base list page calls the overrides below to fill the list and to
 * pick which page opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Collections;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions("inquiry-appuser")]
    public class InquiryListPage : ListPage
    {
        private readonly ShopModel shop;

        public InquiryListPage(IWindowContext window_context, ShopModel shop) : base(window_context, TranslationExtensions.Translate("#inquiries"), DatabaseSchema.Tables.GetTableName(typeof(InquiryModel)))
        {
            this.shop = shop;
        }

		public override async Task<MenuDefinition> GetMenuAsync()
        {
            return await MenuDefinition_Shop.GetAsync(_window_context, shop);
        }

        protected override Task<string> _getTextNoResultsFoundAsync()
        {
            return Task.FromResult("#no inquiries found!");
        }

        /// <summary>
        /// Ignores what and always returns true. The page is only built when the returned function
        /// is invoked, so each call makes a fresh inquiry.
        /// </summary>
        protected override bool _createValue(string what, out Type page_type, out Func<BasePageControl> page_func)
        {
            page_type = typeof(InquiryEditPage_IM);
            page_func = () =>
            {
                // The new record is tied to the shop's server and preset with the shop, the
                // current user's id on that server, the creation time, status OPEN and a fixed
                // request source.
                return new InquiryEditPage_IM(_window_context, EditPageMode.create, new InquiryModel(DatabaseSchema.TableInstance.Create(_wrapper, shop.server_id))
                {
                    shop_id = shop.id,
                    user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => shop.server_id],
                    inquiry_date_created = UnixTimestamp.Now,
                    inquiry_status = "OPEN",
                    inquiry_request_from = "SELRONOR"
                });
            };
            return true;
        }

        protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            // The base handling takes precedence. Only when it declines is an inquiry row opened
            // in view mode; anything else still returns false.
            var result = base._viewValue(item, out page_type, out page_func);
            if (!result)
            {
                if (item is TableItem<InquiryModel> itemInquiry)
                {
                    page_type = typeof(InquiryEditPage_IM);
                    page_func = () => new InquiryEditPage_IM(_window_context, EditPageMode.view, itemInquiry.Payload);
                    result = true;
                }
            }

            return result;
        }

        protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
        {
            // Records are sorted before grouping, with id descending as the primary key. An
            // inquiry_is_finished of 0 puts a record in the open group; any other value puts it in
            // the finished group.
            var query = base.Wrapper.Get<InquiryService>()
                .GetByShopID(shop.server_id, shop.id)
                .OrderByDescending(inquiry => inquiry.id) // server id descending
                .ThenBy(inquiry => inquiry.inquiry_is_finished)
                .ThenBy(inquiry => inquiry.inquiry_date_finished)
                .ThenBy(inquiry => inquiry.inquiry_status) 
                .GroupBy(inquiry => inquiry.inquiry_is_finished == 0 ? InquiryListHeader.Offen : InquiryListHeader.Abgeschlossen)
                .Select(inquiryGroup => new Grouping<InquiryListHeader, InquiryModel>(inquiryGroup.Key, inquiryGroup))
                .OrderBy(g => g.Key);

            // The header items and their rows become one flat list for display.
            return ListItemHelper.UnWrapGroupedList(query);
        }

        protected override bool _isSearchEnabled => false;
    }
}
