/*
 * Opens progress dialogs for a ProgressHandle and links the handle's OnClose and OnProgress
 * delegates to them. Each open method builds a dialog, subscribes closures that move their work
 * onto the main thread, then asks the window's navigation to show the dialog. A later handle.Close
 * closes the dialog through OnClose. The dummy variant subscribes nothing, so its handle drives no
 * UI.
 */
using System;
using Xamarin.Forms;
using ALVITIA.Logging;

namespace ALVITIA.Forms
{
	public class DefaultProgressDialogService: BaseProgressDialogService
	{
	}

	public class BaseProgressDialogService: BaseService, IProgressDialogService
    {
		void IProgressDialogService.OpenDummy(IWindowContext window_context, ProgressHandle handle)
		{
            // dummy service, not opening anything
		}

        void IProgressDialogService.OpenHorizontal(IWindowContext window_context, ProgressHandle handle)
            => _openHorizontal(window_context, handle);

        void IProgressDialogService.OpenSpinner(IWindowContext window_context, ProgressHandle handle)
            => _openSpinner(window_context, handle);

        protected virtual void _openHorizontal(IWindowContext window_context, ProgressHandle handle)
        {
            // A null title or message, or one that NullIfEmpty turns into null, falls back to the
            // texts "#progress" and "#please wait".
            var dialog = new DefaultProgressDialog(window_context, handle.Title ?.NullIfEmpty() ?? "#progress", handle.Message ?.NullIfEmpty() ?? "#please wait");
            handle.OnClose += () => {
                Device.BeginInvokeOnMainThread(() => {
                    try {
                        dialog.CloseDialog();
                    }
                    catch(Exception ex) {
                        Log.Error($"Error during progress dialog closing: {ex}");
                    }
                    // Clearing the captured dialog makes any progress callback still queued on the
                    // main thread skip through the null check below; exceptions in either callback
                    // are logged and not rethrown.
                    dialog = null;
                });
            };
            handle.OnProgress += (Progress p) => {
                Device.BeginInvokeOnMainThread(() => {
                    try {
                        dialog?.HandleProgress(p);
                    }
                    catch(Exception ex) {
                        Log.Error($"Error during progress dialog progress handling: {ex}");
                    }
                });
            };
            window_context.GetNavigation().OpenDialog(dialog);
        }

        protected virtual void _openSpinner(IWindowContext window_context, ProgressHandle handle)
        {
            // The spinner subscribes only OnClose, so progress reports sent to this handle change
            // nothing on screen.
            var dialog = new DefaultProgressSpinnerDialog(window_context, handle.Title ?.NullIfEmpty() ?? "#progress", handle.Message ?.NullIfEmpty() ?? "#please wait");
            handle.OnClose += () => {
                Device.BeginInvokeOnMainThread(() => {
                    try {
                        dialog.CloseDialog();
                    }
                    catch(Exception ex) {
                        Log.Error($"Error during progress dialog closing: {ex}");
                    }
                    dialog = null;
                });
            };
            window_context.GetNavigation().OpenDialog(dialog);
        }
    }
}
