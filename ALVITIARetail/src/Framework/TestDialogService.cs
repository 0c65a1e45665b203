/*
 * Replaces interactive dialogs for automated tests. Select lists, button dialogs and action sheets
 * all open a TestSelectDialog, and the chosen text completes the returned task. Toasts, message
 * boxes and alerts are only logged, and confirm dialogs are answered automatically.
 */
using ALVITIA.Forms;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class TestDialogService : StandardDialogService
    {
        public Task<string> DisplaySelectList(string title, string cancel, string destruction, int scrollToIndex, params string[] buttons)
        {
            return DisplayActionSheet(title, cancel, destruction, buttons);
        }
        public Task<string> DisplayButtonDialog(string title, string message, string positiveButton, string neutralButton, string negativeButton, DialogGravity gravity)
        {
            // Empty labels are dropped, so a dialog with only positive and negative buttons shows
            // two options.
            return DisplayActionSheet(title, null, null, new[]
            {
                positiveButton, neutralButton, negativeButton,
            }.Where(b => !string.IsNullOrEmpty(b)).ToArray());
        }
        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, string[] buttons)
        {
            // Cancel and destruction go after the normal buttons: ["A", "B"] with cancel "Cancel"
            // and no destruction gives ["A", "B", "Cancel"].
            var actual_buttons = buttons.Concat(new[] { cancel, destruction }).Where(b => !string.IsNullOrEmpty(b)).ToArray();

            return TestSelectDialog.Open(RootPageControl.FirstInstance, title, actual_buttons);
        }

        public override void OpenToastDialog(ToastDialogParameters p)
        {
            Log.Warning($"Toast: {p.Title}, {p.Message}, {p.Type}");
            Log.TestInfo($"Toast: {p.Title}, {p.Message}, {p.Type}");
        }

        public override void OpenMessageBox(MessageBoxParameters p)
        {
            Log.Warning("MessageBox: " + p.Title + ", " + p.Message);
            Log.TestInfo("MessageBox: " + p.Title + ", " + p.Message);
        }

        public override void OpenConfirmDialog(ConfirmDialogParameters p)
        {
            Log.Warning("ConfirmDialog: " + p.Title + ", " + p.Message);
            Log.TestInfo("ConfirmDialog: " + p.Title + ", " + p.Message);

            bool res = true;

            // Always answers yes, posted to the main thread.
            Device.BeginInvokeOnMainThread(() => p.HandleResult(res));

        }

        public void DisplayAlert(string title, string message)
        {
            Log.TestWarning("Display Alert:");
            Log.TestWarning("    Title:   " + title);
            Log.TestWarning("    Message:");
            // Each message line is indented by eight spaces under the header lines.
            Log.TestWarning(message.Split('\n').Select(l => "        " + l).Join("\n"));
        }
    }
}
