using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;
using global::Android.App;
using global::Android.Content;
using global::Android.Nfc;
using Xunit;

namespace ALVITIA.Tests.Android
{
    [Collection(nameof(AndroidHostFixture))]
    public class DialogTests
    {
        private readonly AndroidHostFixture _android;

        public DialogTests(AndroidHostFixture android) => _android = android;

        [Fact]
        public async Task AMessageIsReadableAndAButtonDialogAnswersWithTheButtonPressed()
        {
            var host = _android.Host;
            var root_page = (RootPageControl)_android.Activity.FormsApplication.MainPage;
            host.RunOnMainSync(() => ((IWindowContext)root_page).GetNavigation().NavigateTo(new ProductNfcScanPage(root_page)));
            Assert.True(SpinWait.SpinUntil(() => root_page.GetCurrentPage() is ProductNfcScanPage, TimeSpan.FromSeconds(30)));

            // a tag that no product or POS tool has: the page says so
            host.CallActivityOnNewIntent(_android.Activity, new Intent(NfcAdapter.ActionTagDiscovered).PutExtra(NfcAdapter.ExtraTag, new Tag(new byte[] { 0xAB, 0xCD, 0xEF }, "android.nfc.tech.NfcA")));
            var message = AndroidHostFixture.ShownDialog(d => d.Title == "NFC");
            Assert.EndsWith("\nABCDEF", message.Message);
            host.RunOnMainSync(() => message.GetButton((int)DialogButtonType.Positive).PerformClick());
            Assert.DoesNotContain(message, AlertDialog.Shown);

            var answer = new TaskCompletionSource<string>();
            host.RunOnMainSync(() => Dialogs.OpenButtonDialog(new ButtonDialogParameters(root_page) { Title = "Delete", Message = "Delete the photo?", ButtonPositive = "Yes", ButtonNegative = "No", HandleResult = answer.SetResult }));
            var dialog = AndroidHostFixture.ShownDialog(d => d.Title == "Delete");
            host.RunOnMainSync(() => dialog.GetButton((int)DialogButtonType.Negative).PerformClick());
            Assert.Equal("No", await answer.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        }
    }
}
