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
    [Collection("DatabaseTests")]
    public class PostoolLayoutTests
    {
        [Fact]
        public void GuidelineStatusFlagsListTheSetStatusesButNotNone()
        {
            var statuses = PostoolGuidelineStatus.CURRENT | PostoolGuidelineStatus.HISTORY;

            Assert.Equal("CURRENT,HISTORY", statuses.ToDebugString());
            Assert.Equal(string.Empty, PostoolGuidelineStatus.None.ToDebugString());
        }

        [Fact]
        public void LayoutDiagnosticsIndentNestedLinesByFourSpaces()
        {
            var debug = new PostoolLayoutDiagnostics();

            debug.Add(() => "layouts:");
            debug.AddIndent();
            debug.Add(() => "- layout 7");
            debug.RemoveIndent();
            debug.Add(() => "done");

            Assert.Equal(new[] { "layouts:", "    - layout 7", "done" }, debug.Lines);
        }

        [Fact]
        public async Task ASerialTypedIntoAModuleRowWithoutAModuleTypeIsTakenWithoutAnError()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.Services.AddFromAssembly<NoBluetoothService>();
            var dialogs = RecordingDialogService.AddTo(wrapper);
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var window = new NullWindowContext(wrapper);
            var instance = TableInstance.Create(wrapper, (ServerIdentifier)1);
            var module = new PostoolModel(instance) { postool_serial = "SN1", postool_is_module = 1u };
            var modules = new PostoolModulesControl(window);
            // the card PostoolModulesControl builds for a module whose module type the POS tool's type does not list
            var serial = await Device.InvokeOnMainThreadAsync(() => new PostoolModuleControl(window, modules, new PostoolModel(instance), null,
                new[] { module }, new UnsavedModulePostool[0], new ListTypePostoolModuleModel[0], new[] { module }, new UnsavedModulePostool[0]).Descendants().OfType<SerialTextEditControl>().Single());

            // as the serial dialog's OK sets it
            await Device.InvokeOnMainThreadAsync(() => serial.Text = "SN2");

            Assert.Empty(dialogs.Messages);
            Assert.Equal("1,SN2,0,0,0", (string)((ISerializableControl)modules).GetSerializableState().GetValue("_unsaved_added_modules"));
        }
    }
}
