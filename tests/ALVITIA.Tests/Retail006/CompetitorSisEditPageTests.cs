using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework006;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Retail006
{
    /// <summary>
    /// A competitor's new SIS row, as the competitor's list opens it: the page is built from its
    /// XAML, an option chosen in a box bound with {x:Bind} goes into the row without an error, and
    /// save keeps it.
    /// </summary>
    [Collection("DatabaseTests")]
    public class CompetitorSisEditPageTests
    {
        private sealed class RecordingDialogService : StandardDialogService
        {
            public readonly List<string> Messages = new List<string>();

            public override void OpenMessageBox(MessageBoxParameters p) => Messages.Add(p.Message);
        }

        [Fact]
        public async Task AnOptionChosenOnANewSisPageIsSavedInTheRow()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            var dialogs = new RecordingDialogService();
            wrapper.Services.Add<RecordingDialogService, ALVITIA.Standard.Services.BaseDialogService>(int.MaxValue, () => dialogs);
            var window = new NullWindowContext(wrapper);
            var row = new CompetitorSisModel(TableInstance.Create(wrapper, (ServerIdentifier)1)) { competitor_sis_shop_id = (RowIdentifier)7L, competitor_sis_competitor_id = (RowIdentifier)3L, competitor_sis_time_delivery = UnixTimestamp.Now };
            var page = new CompetitorSisEditPage(window, EditPageMode.Paste, row, true, true);
            await ((IPageNavigationController)page).SendInitializationAsync();

            page.FindByName<SelectBoxWithOther>("dropdown_competitor_sis_pros").SelectedOption = Option.From("price", "price");
            await ((AsyncCommand)page.FindByName<TextButton>("button_save").ClickedCommand).ExecuteAsync();

            Assert.Empty(dialogs.Messages);
            Assert.Equal("price", row.competitor_sis_pros);
            Assert.True(row.IsSavedLocally);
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
