/*
 * Shows Android message boxes, snackbar toasts, action sheets and button dialogs for the
 * framework's dialog service. Each public Open method first checks Platform.IsForeground; in the
 * background it only logs the parameters as JSON and shows nothing. In the foreground it moves to
 * the main thread and builds an AlertDialog on Platform.Android.CurrentActivity. Action sheets and
 * button dialogs go through _displaySelectList and _displayButtonDialog, which return a task that
 * a TaskCompletionSource completes from the tapped button or from cancelling, and the awaited text
 * is passed to p.HandleResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using AndroidX.AppCompat.App;
using Xamarin.Forms;
using Tasks = ALVITIA.Standard.Tasks;
using ALVITIA.Standard;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// The dialog service impl.
    /// </summary>
    public class AndroidDialogService : Framework.StandardDialogService
    {
        /// <summary>
        /// Opens a message box with the specified parameters.
        /// </summary>
        /// <param name="p">The parameters for displaying a message box.</param>
        public override void OpenMessageBox(MessageBoxParameters p)
        {
            // In the background no dialog is created, so the parameters are only written to the
            // log.
            if (! Platform.IsForeground)
            {
                Log.Information($"OpenMessageBox: {p.ToJson()}");
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // The OK handler is empty because the AlertDialog closes itself when a
                        // button is tapped.
                        var builder = new AlertDialog.Builder(Platform.Android.CurrentActivity)
                            .SetPositiveButton("OK", (sender, args) =>
                            {
                            });
                        // A null title or message becomes an empty string rather than being
                        // skipped.
                        builder.SetMessage(p.Message?.Translate() ?? string.Empty);
                        builder.SetTitle(p.Title?.Translate() ?? string.Empty).Show();
                    }
                    catch (Exception e)
                    {
                        // Failures, such as having no current activity, are only logged, because
                        // the code runs later on the main thread and cannot reach the caller.
                        Log.Warning(e);
                    }
                });
            }
        }

        /// <summary>
        /// Opens a Toast with the specified parameters.
        /// </summary>
        /// <param name="p">The parameters for displaying the toast.</param>
        public override void OpenToastDialog(ToastDialogParameters p)
        {
            if (! Platform.IsForeground)
            {
                Log.Information($"OpenToastDialog: {p.ToJson()}");
            }
            else
            {
                // The window handle is used only if the snackbar fails and a message box is opened
                // instead.
                _notify(p.WindowHandle, p.Title, p.Message);
            }
        }

        private void _notify(IBaseWindowHandle handle, string title, string description = null)
        {
            try
            {
                var activity = Platform.Android.CurrentActivity;
                // The snackbar is anchored to the activity's root content view.
                var view = activity.FindViewById(Android.Resource.Id.Content);

                // Concatenating null gives an empty string, and Trim removes the stray newline.
                // For example, title "Saved" with a null description gives "Saved\n", which trims
                // to "Saved".
                var text = (title?.Translate() + "\n" + description?.Translate()).Trim();
                var snackbar = Google.Android.Material.Snackbar.Snackbar.Make(view, text, Google.Android.Material.Snackbar.Snackbar.LengthLong);
                // The action closes the snackbar before its long timeout ends.
                snackbar.SetAction("OK", v => snackbar.Dismiss());
                snackbar.Show();
            }
            catch (Exception e)
            {
                Log.Fatal(e);
                // The untranslated title and description are passed on, because OpenMessageBox
                // translates them itself.
                OpenMessageBox(new MessageBoxParameters(handle)
                {
                    Title = title,
                    Message = description
                });
            }
        }

        /// <summary>
        /// Displays an action sheet with the specified parameters.
        /// </summary>
        /// <param name="p">The parameters for displaying an action sheet.</param>
        public override void OpenActionSheet(ActionSheetParameters p)
        {
            if (! Platform.IsForeground)
            {
                Log.Information($"OpenActionSheet: {p.ToJson()}");
            }
            else
            {
                MainThread.Of(_wrapper).BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // A null or empty cancel text falls back to the "#cancel" key. The same
                        // translated string is used both as the button label and for the
                        // comparison below.
                        var cancelButton = (p.ButtonCancel.NullIfEmpty() ?? "#cancel").Translate();

                        string button = await _displaySelectList(p.Title?.Translate() ?? string.Empty, cancelButton, p.ButtonDestruction.NullIfEmpty()?.Translate(), p.ScrollToIndex, p.Buttons.ToArray());
                        // A result equal to the cancel text is reported as null. A null result
                        // from cancelling the dialog (touching outside or back) also reaches
                        // HandleResult as null through the else branch. A regular button whose
                        // text matches the cancel text is also treated as cancel.
                        if (button == cancelButton)
                        {
                            p.HandleResult?.Invoke(null);
                        }
                        else
                        {
                            p.HandleResult?.Invoke(button);
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions are only logged, and HandleResult is not called.
                        Log.Fatal(e);
                    }
                });
            }
        }

        /// <summary>
        /// Displays a action selection list.
        /// </summary>
        /// <param name="title">The title of the actionsheet.</param>
        /// <param name="cancel">Pass <c>null</c> if you do not want a cancel option; otherwise, pass a string to use as the cancel button text.</param>
        /// <param name="destruction">Pass <c>null</c> if you do not want a destruction option; otherwise, pass a string to use as the destructive button text.</param>
        /// <param name="scrollToIndex">The index to scroll to.</param>
        /// <param name="buttons">List of button texts.</param>
        /// <returns>A task wherein the result is the selected string or <c>NULL</c> if canceled.</returns>
        public Task<string> _displaySelectList(string title, string cancel, string destruction, int scrollToIndex, params string[] buttons)
        {
            // The task is completed by whichever callback fires first. TrySetResult makes any
            // later callback a no-op. If building the dialog throws, the exception is only logged
            // and the task stays uncompleted.
            var tcs = new TaskCompletionSource<string>();
            // The method returns the task at once, and the dialog is built later on the main
            // thread.
            Tasks.Forget(Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        var builder = new Android.App.AlertDialog.Builder(Platform.Android.CurrentActivity);
                        if (! string.IsNullOrEmpty(title))
                        {
                            builder.SetTitle(title);
                        }

                        // The handler indexes this array with the tapped position, so the labels
                        // and the indexes stay aligned.
                        var items = buttons.ToArray();
                        // args.Which is the zero-based position of the tapped list item.
                        builder.SetItems(items, (sender2, args) => tcs.TrySetResult(items[args.Which]));

                        // The cancel option is the positive button, and its label is returned as
                        // the result. OpenActionSheet maps it back to null.
                        if (cancel != null)
                        {
                            builder.SetPositiveButton(cancel,
                                (param0, param1) => tcs.TrySetResult(cancel));
                        }

                        if (destruction != null)
                        {
                            builder.SetNegativeButton(destruction,
                                (param0, param1) => tcs.TrySetResult(destruction));
                        }

                        var dialog = builder.Create();
                        // Window features must be requested before the dialog is shown, so this
                        // sits between Create and Show.
                        dialog.RequestWindowFeature((int) Android.Views.WindowFeatures.NoTitle);
                        // Only the builder is disposed after Create; the dialog it created is kept
                        // and shown below.
                        builder.Dispose();
                        dialog.SetCanceledOnTouchOutside(true);
                        // Touching outside the dialog, or pressing back, raises the cancel event
                        // and completes the task with null.
                        dialog.CancelEvent += (sender3, e) => tcs.TrySetResult(null);

                        try
                        {
                            // The scroll target is clamped to the list and moved four rows up so
                            // the entry is not at the very top. For example, scrollToIndex 20 with
                            // 30 buttons gives min(20,29)-4=16, which is above 5, so the list
                            // scrolls. scrollToIndex 8 gives 4, so there is no scroll. A negative
                            // index gives 0.
                            var index = Math.Max(0, Math.Min(scrollToIndex, buttons.Length - 1) - 4);
                            if (index > 5)
                            {
                                // The selection is applied in the show listener because the list
                                // view is only filled once the dialog is shown.
                                dialog.SetOnShowListener(new OnShowScrollListener(dialog, index));
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Fatal(e);
                        }

                        dialog.Show();
                    }
                    catch (Exception e)
                    {
                        Log.Fatal(e);
                    }
                });
            }));
            return tcs.Task;
        }

        /// <summary>
        /// Opens a button selection dialog with the specified parameters.
        /// </summary>
        /// <param name="p">The parameters for displaying a button dialog.</param>
        public override void OpenButtonDialog(ButtonDialogParameters p)
        {
            if (! Platform.IsForeground)
            {
                Log.Information($"OpenButtonDialog: {p.ToJson()}");
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Buttons whose parameter text is null are left out of the dialog.
                    string result = await _displayButtonDialog(p.Title?.Translate(), p.Message?.Translate(), p.ButtonPositive?.Translate(), p.ButtonNeutral?.Translate(), p.ButtonNegative?.Translate(), p.DialogGravity);
                    p.HandleResult?.Invoke(result);
                });
            }
        }

        /// <summary>
        /// Works like _displaySelectList but shows a message with up to three buttons. It returns
        /// the tapped button's text, or null when the dialog is cancelled.
        /// </summary>
        public Task<string> _displayButtonDialog(string title, string message, string positiveButton, string neutralButton, string negativeButton, DialogGravity gravity)
        {
            var tcs = new TaskCompletionSource<string>();
            Tasks.Forget(Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        var builder = new Android.App.AlertDialog.Builder(Platform.Android.CurrentActivity);
                        builder.SetTitle(title);
                        builder.SetMessage(message);

                        if (positiveButton != null)
                        {
                            builder.SetPositiveButton(positiveButton,
                                (param0, param1) => tcs.TrySetResult(positiveButton));
                        }

                        if (neutralButton != null)
                        {
                            builder.SetNeutralButton(neutralButton,
                                (param0, param1) => tcs.TrySetResult(neutralButton));
                        }

                        if (negativeButton != null)
                        {
                            builder.SetNegativeButton(negativeButton,
                                (param0, param1) => tcs.TrySetResult(negativeButton));
                        }

                        var dialog = builder.Create();
                        builder.Dispose();
                        dialog.SetCanceledOnTouchOutside(true);
                        dialog.CancelEvent += (sender3, e) => tcs.TrySetResult(null);
                        // Bottom and Top map to the matching window gravity, and every other value
                        // centres the dialog.
                        dialog.Window.SetGravity(gravity == DialogGravity.Bottom ? Android.Views.GravityFlags.Bottom : gravity == DialogGravity.Top ? Android.Views.GravityFlags.Top : Android.Views.GravityFlags.Center);
                        dialog.Show();
                    }
                    catch (Exception e)
                    {
                        // As in _displaySelectList, a failure is only logged and the returned task
                        // is not completed.
                        Log.Error(e);
                    }
                });
            }));
            return tcs.Task;
        }

        /// <summary>
        /// Contains the logic to scroll the dialog to an entry.
        /// </summary>
        /// <seealso cref="Java.Lang.Object" />
        /// <seealso cref="Android.Content.IDialogInterfaceOnShowListener" />
        public class OnShowScrollListener : Java.Lang.Object, IDialogInterfaceOnShowListener
        {
            /// <summary>
            /// Cleared after the first show, so the selection is applied only once.
            /// </summary>
            private Android.App.AlertDialog dialog;
            private int index;

            /// <summary>
            /// Initializes a new instance of the <see cref="OnShowScrollListener"/> class.
            /// </summary>
            /// <param name="dialog">The dialog.</param>
            /// <param name="index">The index.</param>
            public OnShowScrollListener(Android.App.AlertDialog dialog, int index)
            {
                try
                {
                    this.dialog = dialog;
                    this.index = index;
                    // Smooth scrollbar and scrolling cache are set on the list before the dialog
                    // is shown.
                    dialog.ListView.SmoothScrollbarEnabled = true;
                    dialog.ListView.ScrollingCacheEnabled = true;
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }

            /// <inheritdoc />
            public void OnShow(IDialogInterface dialogInterface)
            {
                try
                {
                    // The null check ignores any further show callbacks after the dialog reference
                    // has been cleared.
                    if (this.dialog != null)
                    {
                        this.dialog.ListView.SetSelection(index);
                        // Removing the listener and the reference stops the listener from running
                        // again and releases the dialog.
                        this.dialog.SetOnShowListener(null);
                        this.dialog = null;
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }
    }
}
