/*
 * Shows one button per option text and reports the chosen text. Clicking a button stores its text
 * and closes the dialog. When the dialog disappears, Done is raised with that text, or with null
 * if it closed without a choice. Open wraps this in a task that Done completes, and it shows the
 * dialog on the main thread.
 */
using ALVITIA.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class TestSelectDialog : DialogControl, IPermissionsDisable
    {
        public EventHandler<DK_TestSelectDialogEventArgs> Done;
        public string SelectedString { get; set; }

        public StackLayout _layout { get; private set; }

        public TestSelectDialog(IWindowContext window_context, string title, string[] buttonTexts) : base(window_context, "#stop work")
        {
            try
            {
                Log.Debug("Create select dialog: title = " + title + ", buttonTexts = " + buttonTexts.Join(";"));

                var StackBand = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(10)
                    ,
                    Spacing = 10
                    ,
                };

                _layout = StackBand;

                foreach (var buttonText in buttonTexts)
                {
                    // The StyleId "option_<text>" also becomes the AutomationId when none is set,
                    // so tests can find each option by its text; identical texts share one id.
                    var btnSelection = new TextButton(_window_context)
                    {
                        Text = buttonText,
                        StyleId = ("option_" + buttonText)
                    };

                    if (string.IsNullOrEmpty(btnSelection.AutomationId))
                    {
                        btnSelection.AutomationId = btnSelection.StyleId;
                    }

                    btnSelection.Clicked += (sender, e) =>
                    {
                        SelectedString = btnSelection.Text;
                        CloseDialog();
                    };

                    _layout.Children.Add(btnSelection);
                }

                Content = new ScrollView { Content = _layout };

                DialogPlacement = DialogPlacement.TopLeft | DialogPlacement.TopRight | DialogPlacement.BottomLeft |
                                DialogPlacement.BottomRight | DialogPlacement.Center;

                // Done is raised on Disappeared rather than on the click, so it also fires when
                // the dialog is closed another way.
                Disappeared.Add(0, () =>
                {
                    Done?.Invoke(this, new DK_TestSelectDialogEventArgs(SelectedString));
                });
            }
            catch (Exception ex)
            {
                // A failure while building the content is logged and shown in a message box
                // instead of being thrown.
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, ex);
            }
        }

        public static Task<string> Open(IWindowContext window_context, string title, string[] buttonTexts)
        {
            // A null title or option list becomes an empty value, so the constructor can join and
            // enumerate it.
            title = title ?? string.Empty;
            buttonTexts = buttonTexts ?? new string[0];

            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

            var dialog = new TestSelectDialog(window_context, title, buttonTexts);

            // The handler is attached before the dialog opens, so even an immediate close
            // completes the task.
            dialog.Done += (s, e) =>
            {
                tcs.SetResult(e.SelectedString);
            };

            Device.BeginInvokeOnMainThread(() =>
            {
                window_context.GetNavigation().OpenDialog(dialog);
            });

            return tcs.Task;
        }
    }
}
