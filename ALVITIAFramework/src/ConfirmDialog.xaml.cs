using System;
using System.Threading.Tasks;
using ALVITIA.Xaml.Extensions;
using ALVITIA.Xaml;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;
using ALVITIA.Standard;
using ALVITIA.Logging;

namespace ALVITIA.Framework
{
    public partial class ConfirmDialog : IPermissionsDisable
    {
        public EventHandler<DK_ConfirmDialogEventArgs> Done;

        public bool IsAccepted { get; set; }

        /// <summary>
        /// Accept and cancel buttons are always added but hidden when their text is null or empty.
        /// </summary>
        public ConfirmDialog(IWindowContext window_context, string title, string message, string accept, string cancel)
            : this(new XamlParamaters(window_context), "#stop work")
        {
            try
            {
                if (global::Platform.Is(UserInterface.Wide))
                {
                    DialogPlacement = Forms.DialogPlacement.Center;
                    WidthRequest = 400;
                    text_title.FontSize = 20;
                }
                else
                {
                    DialogPlacement = Forms.DialogPlacement.BottomStretch;
                }
                text_title.Text = title ?? String.Empty;
                text_message.Text = message ?? String.Empty;
                var button_accept = new TextButton(_window_context) { Text = accept ?? String.Empty };
                var button_cancel = new TextButton(_window_context) { Text = cancel ?? String.Empty };
                DeclarationScope.IsVisible[button_accept] = !String.IsNullOrEmpty(accept);
                DeclarationScope.IsVisible[button_cancel] = !String.IsNullOrEmpty(cancel);
                // Action and warning colours only when both buttons show; a single button gets the
                // base colour.
                if (!String.IsNullOrEmpty(accept) && !String.IsNullOrEmpty(cancel))
                {
                    button_accept.ColorType = ColorType.ColorAction;
                    button_cancel.ColorType = ColorType.Warning;
                }
                else
                {
                    button_accept.ColorType = ColorType.ColorBase;
                    button_cancel.ColorType = ColorType.ColorBase;
                }
                // Done fires on disappearance, so closing without a button reports false.
                Disappeared.Add(0, () =>
                {
                    Done?.Invoke(this, new DK_ConfirmDialogEventArgs(IsAccepted));
                });
                // Each command sets IsAccepted before closing, because the Done handler reads it
                // after the dialog disappears.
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
                grid.AddButton(button_accept);
                grid.AddButton(button_cancel);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, ex);
            }
        }

        /// <summary>
        /// In test mode returns true without showing a dialog; the task otherwise completes when
        /// the dialog disappears.
        /// </summary>
        public static Task<bool> Open(IWindowContext window_context, string title, string message, string accept, string cancel = null)
        {
            if (global::Platform.TestMode)
            {
                return Task.FromResult(true);
            }
            title = title ?? String.Empty;
            message = message ?? String.Empty;
            accept = accept ?? String.Empty;
            cancel = cancel ?? String.Empty;
            var tcs = new TaskCompletionSource<bool>();
            var dialog = new ConfirmDialog(window_context, title, message, accept, cancel);
            // SetResult throws if Done is raised a second time for the same dialog.
            dialog.Done += (s, e) => tcs.SetResult(e.IsAccepted);
            Device.BeginInvokeOnMainThread(() => window_context.GetNavigation().OpenDialog(dialog));
            return tcs.Task;
        }

        /// <summary>
        /// Callback form of Open; a null on_result is ignored once the dialog closes, but throws in
        /// test mode.
        /// </summary>
        public static void Open(IWindowContext window_context, string title, string message, string accept, string cancel, Action<bool> on_result)
        {
            if (global::Platform.TestMode)
            {
                on_result(true);
                return;
            }
            title = title ?? String.Empty;
            message = message ?? String.Empty;
            accept = accept ?? String.Empty;
            cancel = cancel ?? String.Empty;
            var dialog = new ConfirmDialog(window_context, title, message, accept, cancel);
            dialog.Done += (s, e) => on_result?.Invoke(e.IsAccepted);
            Device.BeginInvokeOnMainThread(() => window_context.GetNavigation().OpenDialog(dialog));
        }
    }

    public class DK_ConfirmDialogEventArgs : EventArgs
    {
        public bool IsAccepted { get; set; }

        public DK_ConfirmDialogEventArgs(bool isAccepted)
        {
            IsAccepted = isAccepted;
        }
    }
}
