using System.Collections.Generic;
using System.Linq;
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
    /// The save button of an edit page opened without a SavedCommand (as the shop menus open it):
    /// the row is saved and the save pipeline ends without an error.
    /// </summary>
    [Collection("DatabaseTests")]
    public class CompetitorPostoolEditPageTests
    {
        private sealed class RecordingDialogService : StandardDialogService
        {
            public readonly List<string> Messages = new List<string>();

            public override void OpenMessageBox(MessageBoxParameters p) => Messages.Add(p.Message);
        }

        [Fact]
        public async Task SaveButtonSavesTheRowWithoutASavedCommand()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            var dialogs = new RecordingDialogService();
            wrapper.Services.Add<RecordingDialogService, ALVITIA.Standard.Services.BaseDialogService>(int.MaxValue, () => dialogs);
            var window = new NullWindowContext(wrapper);
            var row = new CompetitorPostoolModel(TableInstance.Create(wrapper, (ServerIdentifier)1)) { competitor_postool_shop_id = (RowIdentifier)7L };
            var page = new CompetitorPostoolEditPage(window, EditPageMode.CreateNew, row);
            await ((IPageNavigationController)page).SendInitializationAsync();

            var save = ((ScrollView)page.Content).Content.LogicalChildren.OfType<TextButton>().Single(b => b.Text == "#save");
            await ((AsyncCommand)save.ClickedCommand).ExecuteAsync();

            Assert.Empty(dialogs.Messages);
            Assert.True(row.IsSavedLocally);
        }
    }
}
