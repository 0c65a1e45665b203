/*
 * Shows native Android progress dialogs for a progress handle: an indeterminate spinner, or a
 * horizontal bar fed by progress reports. Each method builds its dialog on the main thread from
 * the handle's gravity, title and message. If the handle is still open, it wires OnClose (and, for
 * the bar, OnProgress) and starts a background poll that waits for the handle to close. Both paths
 * end in a local cleanup that dismisses the dialog and nulls the captured reference, so anything
 * arriving afterwards finds no dialog.
 */
using Android.App;
using System.Threading.Tasks;
using Xamarin.Forms;
using PFA = Platform.Android;
using ProgressDialog = Android.App.ProgressDialog;

namespace ALVITIA.PlatformAndroid
{

  public sealed class AndroidProgressDialogService : Forms.BaseProgressDialogService
  {
    protected override void _openSpinner(Forms.IWindowContext window_context, Forms.ProgressHandle handle)
    {
      // Everything runs in a posted main-thread callback, so the method returns before the dialog
      // exists or is shown.
      Device.BeginInvokeOnMainThread(() =>
      {
        // The dialog is bound to whichever activity is current when the callback runs.
        var progress_bar = new ProgressDialog(PFA.CurrentActivity);
        // Not cancelable, so the dialog can only be closed through the handle.
        progress_bar.SetCancelable(false);
        progress_bar.SetProgressStyle(ProgressDialogStyle.Spinner); // Or horizontal
        progress_bar.Progress = 0;
        progress_bar.Max = 100;

        // Only BottomCenter and TopCenter get their own placement; every other gravity value
        // centers the dialog.
        switch (handle.Gravity)
        {
          case DialogGravity.BottomCenter:
            progress_bar.Window.SetGravity(Android.Views.GravityFlags.Bottom); break;
          case DialogGravity.TopCenter:
            progress_bar.Window.SetGravity(Android.Views.GravityFlags.Top); break;
          default:
            progress_bar.Window.SetGravity(Android.Views.GravityFlags.Center); break;
        }

        // Null or whitespace-only titles and messages are skipped, leaving the dialog without
        // them.
        if (!string.IsNullOrWhiteSpace(handle.Title))
        {
          progress_bar.SetTitle(handle.Title);
        }
        if (!string.IsNullOrWhiteSpace(handle.Message))
        {
          progress_bar.SetMessage(handle.Message);
        }
        // A handle that is already closed never shows a dialog.
        if (!handle.IsClosed)
        {
          // Assigning OnClose replaces any handler already set on the handle.
          handle.OnClose = () =>
          {
            _cleanUp();
          };

          progress_bar.Show();

          // Polls every 250 ms as a backstop in case OnClose is never invoked; a close can
          // therefore trigger _cleanUp twice.
          Tasks.Forget(Task.Run(async () =>
          {
            while (!handle.IsClosed)
            {
              await Task.Delay(250);
            }
            await Task.Delay(250);
            _cleanUp();
          }));
        }

        // Runs on the main thread and clears progress_bar, so a second call finds null and does
        // nothing.
        void _cleanUp()
        {
          Device.BeginInvokeOnMainThread(() =>
          {
            // IsShowing guards against dismissing a dialog that was never shown or was already
            // dismissed.
            if (progress_bar != null && progress_bar.IsShowing)
            {
              try
              {
                progress_bar.Dismiss();
              }
              catch (System.Exception e)
              {
                // A failed Dismiss is only logged; the reference is still cleared below.
                Log.Warning($"Error during progress_bar.Dismiss: {e}");
              }
            }
            progress_bar = null;
          });
        }
      });
    }

    /// <summary>
    /// Same flow as the spinner, plus an OnProgress hook that drives the bar.
    /// </summary>
    protected override void _openHorizontal(Forms.IWindowContext window_context, Forms.ProgressHandle handle)
    {
      Device.BeginInvokeOnMainThread(() =>
      {
        var progress_bar = new ProgressDialog(PFA.CurrentActivity);
        progress_bar.SetCancelable(false);
        progress_bar.SetProgressStyle(ProgressDialogStyle.Horizontal);
        progress_bar.Progress = 0;
        // max is captured by OnProgress so that Max is only reassigned when the reported total
        // changes.
        var max = 100;
        progress_bar.Max = max;

        switch (handle.Gravity)
        {
          case DialogGravity.BottomCenter:
            progress_bar.Window.SetGravity(Android.Views.GravityFlags.Bottom); break;
          case DialogGravity.TopCenter:
            progress_bar.Window.SetGravity(Android.Views.GravityFlags.Top); break;
          default:
            progress_bar.Window.SetGravity(Android.Views.GravityFlags.Center); break;
        }

        if (!string.IsNullOrWhiteSpace(handle.Title))
        {
          progress_bar.SetTitle(handle.Title);
        }
        if (!string.IsNullOrWhiteSpace(handle.Message))
        {
          progress_bar.SetMessage(handle.Message);
        }
        if (!handle.IsClosed)
        {
          handle.OnClose = () =>
          {
            _cleanUp();
          };
          // Reports may come from any thread and are posted to the main thread; once cleanup has
          // nulled progress_bar, late reports are dropped.
          handle.OnProgress = (progress) =>
          {
            Device.BeginInvokeOnMainThread(() =>
            {
              if (progress_bar != null)
              {
                // progress.n is the total and progress.i the current count; for example n=20, i=5
                // shows a quarter-filled bar.
                if (progress.n != max)
                {
                  // The chained assignment keeps the captured max and the dialog's Max in step;
                  // while n stays 20, later reports only move Progress.
                  progress_bar.Max = max = progress.n;
                }
                progress_bar.Progress = progress.i;
              }
            });
          };

          progress_bar.Show();

          // Same polling backstop as the spinner, so cleanup can also run twice here.
          Tasks.Forget(Task.Run(async () =>
          {
            while (!handle.IsClosed)
            {
              await Task.Delay(250);
            }
            await Task.Delay(250);
            _cleanUp();
          }));
        }

        void _cleanUp()
        {
          Device.BeginInvokeOnMainThread(() =>
          {
            if (progress_bar != null && progress_bar.IsShowing)
            {
              try
              {
                progress_bar.Dismiss();
              }
              catch (System.Exception e)
              {
                Log.Warning($"Error during progress_bar.Dismiss: {e}");
              }
            }
            progress_bar = null;
          });
        }
      });
    }
  }
}
