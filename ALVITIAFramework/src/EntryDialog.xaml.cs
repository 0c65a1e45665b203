/*
 * Shows a modal text-entry dialog and reports whether the user accepted it and what they typed,
 * either through the Done callback or as an awaitable string from Open. The constructor sets the
 * labels, hides any button whose text is empty, and wires the entry's completion and both buttons
 * to set IsAccepted and then close. Done is raised only from the Disappeared hook, so it always
 * sees the IsAccepted value left by whichever control closed the dialog. Open turns that callback
 * into a Task that yields the input on acceptance and null otherwise.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Xaml;
using ALVITIA.Xaml.Extensions;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Result payload passed to Done: the accept flag and the entry's text at the moment the dialog
    /// disappeared.
    /// </summary>
    public class EntryDialogEventArgs : EventArgs
    {
        public bool IsAccepted { get; set; }

        public string Input { get; set; }

        public EntryDialogEventArgs(bool isAccepted, string input)
        {
            IsAccepted = isAccepted;
            Input = input;
        }
    }

    public partial class EntryDialog : DialogControl, IPermissionsDisable
    {
        /// <summary>
        /// Starts false and is set only by the three commands, so a dialog closed any other way
        /// reports not accepted.
        /// </summary>
        public bool IsAccepted { get; set; }

        /// <summary>
        /// Invoked once from the Disappeared hook registered in the constructor.
        /// </summary>
        public EventHandler<EntryDialogEventArgs> Done;

        /// <summary>
        /// Null texts become empty strings, so a null accept or cancel label also hides that
        /// button.
        /// </summary>
        public EntryDialog(IWindowContext window_context, string title, string message, string placeholder, string accept, string cancel)
            : this(new XamlParamaters(window_context), "")
        {
            try
            {
                DialogPlacement = DialogPlacement.Centered;
                text_title.Text = title ?? string.Empty;
                text_message.Text = message ?? string.Empty;
                button_accept.Text = accept ?? string.Empty;
                button_cancel.Text = cancel ?? string.Empty;
                entry.Placeholder = placeholder ?? string.Empty;

                if (string.IsNullOrEmpty(accept))
                    DeclarationScope.IsVisible[button_accept] = false;

                if (string.IsNullOrEmpty(cancel))
                    DeclarationScope.IsVisible[button_cancel] = false;



                // Accent and secondary colouring is used only when both buttons are shown; a
                // single button stays default.
                if (!string.IsNullOrEmpty(accept) && !string.IsNullOrEmpty(cancel))
                {
                    button_accept.ColorType = ColorType.Accent;
                    button_cancel.ColorType = ColorType.Secondary;
                }
                else
                {
                    button_accept.ColorType = ColorType.Default;
                    button_cancel.ColorType = ColorType.Default;
                }

                // Reporting here rather than in each command means every way of closing, including
                // those that bypass the buttons, still raises Done.
                Disappeared.Add(0, () =>
                {
                    Done?.Invoke(this, new EntryDialogEventArgs(IsAccepted, entry.Text));
                });

                // Finishing input from the keyboard counts as acceptance, same as the accept
                // button.
                entry.CompletedCommand = new Command(() =>
                {
                    IsAccepted = true;
                    CloseDialog();
                });

                button_accept.ClickedCommand = new Command(() =>
                {
                    IsAccepted = true;
                    CloseDialog();
                });

                button_cancel.ClickedCommand = new Command(() =>
                {
                    IsAccepted = false;
                    CloseDialog();
                });
            }
            catch (Exception e)
            {
                // Setup failures are logged and shown rather than thrown, so the caller still
                // receives a dialog object.
                Log.Error(e);
                Dialogs.OpenMessageBox(_window_context, e);
            }
        }

        protected override void WhenAppeared()
        {
            // Puts the cursor in the entry as soon as the dialog is visible.
            entry.Focus();
            base.WhenAppeared();
        }

        /// <summary>
        /// For example, with cancel omitted it becomes an empty string, so only the accept button
        /// is shown.
        /// </summary>
        public static Task<string> Open(IWindowContext window_context, string title, string message, string placeholder, string accept, string cancel = null)
        {
            title = title ?? string.Empty;
            message = message ?? string.Empty;
            accept = accept ?? string.Empty;
            cancel = cancel ?? string.Empty;

            var tcs = new TaskCompletionSource<string>();
            var dialog = new EntryDialog(window_context, title, message, placeholder, accept, cancel);
            dialog.Done += (s, e) =>
            {
                // Null marks cancellation; an accepted dialog yields whatever the entry holds.
                tcs.SetResult(e.IsAccepted ? e.Input : null);
            };
            // The Task is returned immediately; the dialog is opened later on the main thread and
            // the Task completes when it disappears.
            Device.BeginInvokeOnMainThread(() =>
            {
                window_context.GetNavigation().OpenDialog(dialog);
            });
            return tcs.Task;
        }
    }
}
