using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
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
    /// The save button of an edit page opened without a SavedCommand (as the shop menus open it):
    /// the row is saved and the save pipeline ends without an error, unless a prevent_saving hook
    /// of the app's rules answers false. Opened for a new photo, a competitor page opens the
    /// camera once, not again each time it is shown anew.
    /// </summary>
    [Collection("DatabaseTests")]
    public class CompetitorPostoolEditPageTests
    {
        private sealed class RecordingCameraService : BaseCameraService
        {
            public int PhotosTaken;

            public override bool IsCameraAvailable => true;

            public override void TakePhoto(IWindowContext window_context, System.Func<PhotoStorageInstructions> get_storage_instructions, double scale, PhotoTakeOptions options) => PhotosTaken++;
        }

        [Fact]
        public async Task APageOpenedForANewPhotoOpensTheCameraOnlyOnItsFirstAppearance()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            var camera = new RecordingCameraService();
            wrapper.Services.Add<RecordingCameraService, ICameraService>(int.MaxValue, () => camera);
            var window = new NullWindowContext(wrapper);
            var instance = TableInstance.Create(wrapper, (ServerIdentifier)1);
            // the pages the shop's competitor list opens with "new photo" (TakePhotoOnLoad)
            var pages = new BasePageControl[]
            {
                new CompetitorPopmaterialEditPage(window, EditPageMode.View, new CompetitorPopmaterialModel(instance)) { TakePhotoOnLoad = true },
                new CompetitorPostoolEditPage(window, EditPageMode.View, new CompetitorPostoolModel(instance)) { TakePhotoOnLoad = true },
            };

            foreach (IPageNavigationController page in pages)
            {
                // shown, then shown again when the user comes back to it
                await page.SendAppearedAsync();
                await page.SendAppearedAsync();
            }

            Assert.Equal(pages.Length, camera.PhotosTaken);
        }

        [Fact]
        public async Task SaveButtonSavesTheRowWithoutASavedCommand()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            var dialogs = RecordingDialogService.AddTo(wrapper);
            var window = new NullWindowContext(wrapper);
            var row = new CompetitorPostoolModel(TableInstance.Create(wrapper, (ServerIdentifier)1)) { competitor_postool_shop_id = (RowIdentifier)7L };
            var page = new CompetitorPostoolEditPage(window, EditPageMode.CreateNew, row);
            await ((IPageNavigationController)page).SendInitializationAsync();

            var save = ((ScrollView)page.Content).Content.LogicalChildren.OfType<TextButton>().Single(b => b.Text == "#save".Translate());
            await ((AsyncCommand)save.ClickedCommand).ExecuteAsync();

            Assert.Empty(dialogs.Messages);
            Assert.True(row.IsSavedLocally);
        }

        [Fact]
        public async Task APreventSavingHookThatAnswersFalseKeepsTheRowUnsaved()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            var window = new NullWindowContext(wrapper);
            // a hook of the app's rules: no competitor postool of shop 7 is saved
            new AppRuleContext(wrapper, window).Parse("SETHOOK(DICTNEW(\"event_name\", \"prevent_saving\", \"page_name\", \"CompetitorPostoolEditPage\"), $row.competitor_postool_shop_id != 7)",
                new ExpressionParserOptions { SourceModules = ImmutableArray.Create("app") });
            var hooks = wrapper.Get<ExpressionHookService>();
            for (var i = 0; i < 100 && hooks.Hooks.IsEmpty; i++)
                await Task.Delay(50);
            var row = new CompetitorPostoolModel(TableInstance.Create(wrapper, (ServerIdentifier)1)) { competitor_postool_shop_id = (RowIdentifier)7L };
            var page = new CompetitorPostoolEditPage(window, EditPageMode.CreateNew, row);
            await ((IPageNavigationController)page).SendInitializationAsync();

            var save = ((ScrollView)page.Content).Content.LogicalChildren.OfType<TextButton>().Single(b => b.Text == "#save".Translate());
            await ((AsyncCommand)save.ClickedCommand).ExecuteAsync();

            Assert.False(row.IsSavedLocally);
        }
    }
}
