using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// A competitor's new SIS row, as the competitor's list opens it: the page is built from its
    /// XAML, an option chosen in a box bound with {x:Bind} goes into the row without an error, and
    /// save keeps it.
    /// </summary>
    [Collection("DatabaseTests")]
    public class CompetitorSisEditPageTests
    {
        [Fact]
        public async Task AnOptionChosenOnANewSisPageIsSavedInTheRow()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            var dialogs = RecordingDialogService.AddTo(wrapper);
            var window = new NullWindowContext(wrapper);
            var row = new CompetitorSisModel(TableInstance.Create(wrapper, (ServerIdentifier)1)) { competitor_sis_shop_id = (RowIdentifier)7L, competitor_sis_competitor_id = (RowIdentifier)3L, competitor_sis_time_delivery = UnixTimestamp.Now };
            var page = new CompetitorSisEditPage(window, EditPageMode.Paste, row, true, true);
            await ((IPageNavigationController)page).SendInitializationAsync();

            page.FindByName<SelectBoxWithOther>("dropdown_competitor_sis_pros").SelectedOption = Option.From("price", "price");
            await ((AsyncCommand)page.FindByName<TextButton>("button_save").ClickedCommand).ExecuteAsync();

            Assert.Empty(dialogs.Messages);
            Assert.Equal("price", row.competitor_sis_pros);
            Assert.True(row.IsSavedLocally);
            // the competitor's page finds it there, and opens it instead of making a second one
            Assert.Equal(row.guid, wrapper.Get<CompetitorSisService>().GetRow(s => s.competitor_sis_competitor_id == (RowIdentifier)3L)?.guid);
        }

        [Fact]
        public async Task AReopenedSisRowShowsItsChosenOptions()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            var server = (ServerIdentifier)1;
            await new ListModel(TableInstance.Create(wrapper, server)) { list_name = "COMPETITOR_SIS_CUSTOMER_MAGNET", list_key = "queue", list_value_EN = "Queue at the counter", in_app = 1 }.SaveAsync();
            await new ListModel(TableInstance.Create(wrapper, server)) { list_name = "COMPETITOR_SIS_PROS", list_key = "price", list_value_EN = "Price", in_app = 1 }.SaveAsync();
            ListService.IsRefreshedOnce = true; // as after the first sync
            var row = new CompetitorSisModel(TableInstance.Create(wrapper, server)) { competitor_sis_shop_id = (RowIdentifier)7L, competitor_sis_competitor_id = (RowIdentifier)3L, competitor_sis_time_delivery = UnixTimestamp.Now, competitor_sis_customer_magnet = "queue", competitor_sis_pros = "price" };
            await row.SaveAsync();

            var page = new CompetitorSisEditPage(new NullWindowContext(wrapper), EditPageMode.View, row, true, true);
            await ((IPageNavigationController)page).SendInitializationAsync();

            Assert.Equal("Queue at the counter", page.FindByName<SelectBox>("dropdown_competitor_sis_customer_magnet").TextForDisplay);
            Assert.Equal("Price", page.FindByName<SelectBoxWithOther>("dropdown_competitor_sis_pros").Children.OfType<SelectBox>().Single().TextForDisplay);
            Assert.Equal("queue", row.competitor_sis_customer_magnet);
            Assert.Equal("price", row.competitor_sis_pros);
        }

        [Fact]
        public async Task TheSisPagesMarkedTextsComeOutTranslated()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            var row = new CompetitorSisModel(TableInstance.Create(wrapper, (ServerIdentifier)1)) { competitor_sis_shop_id = (RowIdentifier)7L, competitor_sis_competitor_id = (RowIdentifier)3L };
            var page = new CompetitorSisEditPage(new NullWindowContext(wrapper), EditPageMode.Paste, row, true, true);

            Assert.Equal("#save".Translate(), page.FindByName<TextButton>("button_save").Text);
            Assert.Equal("#competitor_sis_comment placeholder".Translate(), page.FindByName<TextEditMultilineControl>("editor_competitor_sis_comment").Placeholder);
            Assert.DoesNotContain("#", page.FindByName<TextButton>("button_save").Text);
        }
    }
}
