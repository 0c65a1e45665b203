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
    /// The deployment reports: the visits the signed-in user checked out of, newest first.
    /// </summary>
    [Collection("DatabaseTests")]
    public class FocusReportPageTests
    {
        [Fact]
        public async Task ListsTheUsersCheckedOutVisitsNewestFirst()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            var server = (ServerIdentifier)1;
            wrapper.AuthenticationDetails.CurrentUser = new User(wrapper, new[] { new ServerSpecificUser { server_id = server, user_id = (RowIdentifier)5, user_roles = new EquatableList<string> { "admin" } } }, null, null);
            var visits = new[] { (id: 11, checkout: 1000), (id: 12, checkout: 2000), (id: 13, checkout: 0) }
                .Select(v => new VisitModel(TableInstance.FromExisting(wrapper, server, (RowIdentifier)v.id)) { visit_user_id = (RowIdentifier)5, visit_checkout_time = (UnixTimestamp)v.checkout })
                .ToList();
            foreach (var visit in visits)
            {
                await visit.SaveAsync();
            }

            IListPageControlConfiguration page = new FocusReportPage(new NullWindowContext(wrapper));
            var items = await page.UpdateListInternalAsync();

            Assert.Equal(new[] { 12L, 11L }, items.OfType<TableItem<VisitModel>>().Select(i => (long)i.Payload.id));
        }
    }
}
