using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// The requests list: opened from a shop it lists that shop's requests, opened without a
    /// shop it lists all of them.
    /// </summary>
    [Collection("DatabaseTests")]
    public class RequestIssueListPageTests
    {
        [Fact]
        public async Task WithoutAShopTheListHoldsEveryRequestAndWithAShopOnlyItsOwn()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var server = (ServerIdentifier)1;
            foreach (var shop_id in new[] { 7L, 8L })
            {
                await new RequestIssueModel(TableInstance.Create(wrapper, server)) { request_issue_shop_id = (RowIdentifier)shop_id }.SaveAsync();
            }
            var window = new NullWindowContext(wrapper);
            var shop = new ShopModel(TableInstance.FromExisting(wrapper, server, (RowIdentifier)7L));

            var all = await ((IListPageControlConfiguration)new RequestIssueListPage(window)).UpdateListInternalAsync();
            var of_shop = await ((IListPageControlConfiguration)new RequestIssueListPage(window, shop)).UpdateListInternalAsync();

            Assert.Equal(new[] { 7L, 8L }, all.OfType<TableItem<RequestIssueModel>>().Select(i => (long)i.Payload.request_issue_shop_id).OrderBy(id => id));
            Assert.Equal(new[] { 7L }, of_shop.OfType<TableItem<RequestIssueModel>>().Select(i => (long)i.Payload.request_issue_shop_id));
        }
    }
}
