/*
 * Implements the framework's dialog service by mapping each parameter object onto a concrete
 * dialog control or a Xamarin.Forms built-in. Most methods take the window from p.WindowHandle
 * when it is an IWindowContext, fall back to RootPageControl.FirstInstance, and translate their
 * texts first. Results reach p.HandleResult, usually marshalled back onto the main thread. Message
 * boxes and toasts reuse ConfirmDialog with a single OK button and ignore the result. Action
 * sheets become select dialogs on desktop.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Standard.Services;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class StandardDialogService : BaseDialogService
    {
        public override void OpenActionSheet(ActionSheetParameters p)
        {
            // On desktop each button is turned into an Option built from its text, and the chosen
            // option's Title is handed back as the result.
            if (Platform.Is(Standard.UserInterface.Desktop))
            {
                var options = new System.Collections.Generic.List<Option>();
                options.AddRange(p.Buttons.Select(b => Option.From(b, b)));
                OpenSelectDialog(new SelectDialogParameters(p.WindowHandle)
                {
                    Title = p.Title,
                    Options = options.ToImmutableArray(),
                    HandleResult = (res) => p.HandleResult?.Invoke(res.Title),
                });
            }
            else
            {
                // Elsewhere the platform action sheet is used, and it must be shown from the main
                // thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // A null or empty cancel label falls back to the translated "#cancel" key; the
                    // same string is compared against the result below.
                    var cancel = (p.ButtonCancel?.NullIfEmpty() ?? "#cancel").Translate();
                    // A missing title is shown as "-", and an empty destruction label is passed on
                    // as null.
                    var res = await (Application.Current.MainPage.DisplayActionSheet((p.Title?.NullIfEmpty() ?? "-").Translate(), cancel, (p.ButtonDestruction?.NullIfEmpty()).Translate(), p.Buttons.ToArray()));
                    // DisplayActionSheet returns the text of the pressed button, so pressing
                    // cancel is reported to the caller as null.
                    if (res == cancel)
                        p.HandleResult?.Invoke(null);
                    else
                        p.HandleResult?.Invoke(res);
                });
            }
        }

        public override void OpenButtonDialog(ButtonDialogParameters p)
        {
            // Result delivery is posted to the main thread so handlers can touch UI directly.
            ButtonDialog.Open(p.WindowHandle as IWindowContext ?? RootPageControl.FirstInstance, p.Title?.Translate(), p.Message?.Translate(), p.ButtonPositive?.Translate(), p.ButtonNeutral?.Translate(), p.ButtonNegative?.Translate(), res =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    p.HandleResult?.Invoke(res);
                });
            });
        }

        public override void OpenConfirmDialog(ConfirmDialogParameters p)
        {
            // Without a confirm label the button reads the translated "#ok".
            ConfirmDialog.Open(p.WindowHandle as IWindowContext ?? RootPageControl.FirstInstance, p.Title?.Translate(), p.Message?.Translate(),
                               p.ButtonConfirm?.Translate() ?? "#ok".Translate(), p.ButtonCancel?.Translate(), res =>
                               {
                                   Device.BeginInvokeOnMainThread(() =>
                                   {
                                       p.HandleResult?.Invoke(res);
                                   });
                               });
        }

        public override void OpenMessageBox(MessageBoxParameters p)
        {
            // Only an OK button is shown, the result is discarded, and a missing title or message
            // is shown as "-".
            ConfirmDialog.Open(p.WindowHandle as IWindowContext ?? RootPageControl.FirstInstance,
			                   p.Title?.Translate() ?? "-", p.Message?.Translate() ?? "-", 
			                   "#ok".Translate(), null, res => { });
        }

        public override void OpenToastDialog(ToastDialogParameters p)
        {
            // In test mode toasts are skipped entirely, including the log line.
            if (Platform.TestMode)
                return;
            // The Type is only logged; the toast itself is shown as a plain OK dialog.
            Log.Warning($"Toast: {p.Title}, {p.Message}, {p.Type}");
            ConfirmDialog.Open(p.WindowHandle as IWindowContext ?? RootPageControl.FirstInstance, p.Title?.Translate() ?? "-", p.Message?.Translate() ?? "-",
                               "#ok".Translate(), null, res => { });
        }

        public override void OpenSelectDialog(SelectDialogParameters p)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var window_context = p.WindowHandle as IWindowContext ?? RootPageControl.FirstInstance;
                // While a select dialog is open, a new request is dropped and its HandleResult is
                // never called.
                if (window_context.GetNavigation().HasDialog(d => d is SelectDialogPage))
                    return;
                // The title is empty, and the search bar stays off when SearchBarEnabled is null.
                var dialog = new SelectDialogPage(window_context, string.Empty, p.SearchBarEnabled.GetValueOrDefault());
                if (Platform.Is(Standard.UserInterface.DesktopWPF))
                {
                    dialog.DialogPlacement = global::ALVITIA.Forms.DialogPlacement.Centered;
                    // On WPF each side is capped at 500, e.g. a 1200x400 window gives a 500x400
                    // dialog.
                    dialog.WidthRequest = Math.Min(window_context.GetWindowBounds().Width, 500);
                    dialog.HeightRequest = Math.Min(window_context.GetWindowBounds().Height, 500);
                }
                dialog.OptionSelectedCommand = new Command<Option>((res) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The dialog is closed before the handler runs, so the handler can open
                        // another select dialog without the duplicate check above dropping it.
                        dialog.CloseDialog();
                        p.HandleResult?.Invoke(res);
                    });
                });
                // Cancelling closes without calling HandleResult.
                dialog.CancelCommand = new Command(() => dialog.CloseDialog());
                dialog.Options = p.Options;
                window_context.GetNavigation().OpenDialog(dialog);
            });
        }
    }
}
