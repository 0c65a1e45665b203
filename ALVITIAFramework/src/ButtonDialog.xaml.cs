using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ALVITIA.Xaml.Extensions;
using ALVITIA.Xaml;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Logging;

namespace ALVITIA.Framework
{
    public partial class ButtonDialog : IPermissionsDisable
    {
        public EventHandler<ButtonDialogEventArgs> Done;

        public string ResultString { get; set; }

        /// <summary>
        /// Shows a title, a message and up to three buttons; a button whose text is null or empty
        /// is left out.
        /// </summary>
        public ButtonDialog(IWindowContext window_context, string title, string message, string positiveButton, string neutralButton, string negativeButton)
            : this(new XamlParamaters(window_context), "#stop work")
        {
            try
            {
                // Wide screens centre a 400 wide dialog with a smaller title; others stretch it
                // along the bottom.
                if (global::Platform.Is(UserInterface.Wide))
                {
                    DialogPlacement = Forms.DialogPlacement.Center;
                    WidthRequest = 400;
                    text_title.FontSize = 16;
                }
                else
                {
                    DialogPlacement = Forms.DialogPlacement.BottomStretch;
                }
                text_title.Text = title ?? String.Empty;
                text_message.Text = message ?? String.Empty;
                // Order fixes the button order left to right: positive, neutral, negative.
                var button_list = new List<(string button_text, ColorType color_type)>()
                {
                    (positiveButton, ColorType.ColorAction),
                    (neutralButton, ColorType.Base),
                    (negativeButton, ColorType.Warning)
                };
                foreach (var t in button_list)
                {
                    if (String.IsNullOrEmpty(t.button_text))
                        continue;
                    var button = new TextButton(_window_context)
                    {
                        Text = t.button_text ?? String.Empty,
                        ColorType = t.color_type,
                        ClickedCommand = new Command(() =>
                        {
                            // The lambda captures this iteration's tuple, so each button reports
                            // its own text.
                            ResultString = t.button_text;
                            CloseDialog();
                        }
                        )
                    };
                    grid.AddButton(button);
                }
                // Done fires when the dialog disappears, so ResultString is null if it was closed
                // without a button.
                Disappeared.Add(0, () =>
                    {
                        Done?.Invoke(this, new ButtonDialogEventArgs(ResultString));
                    });
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, ex);
            }
        }

        /// <summary>
        /// In test mode no dialog is shown and the positive button text is returned at once.
        /// </summary>
        public static void Open(IWindowContext window_context, string title, string message, string positiveButton, string neutralButton, string negativeButton, Action<string> on_result)
        {
            if (global::Platform.TestMode)
            {
                on_result(positiveButton);
                return;
            }
            title = title ?? String.Empty;
            message = message ?? String.Empty;
            positiveButton = positiveButton ?? String.Empty;
            neutralButton = neutralButton ?? String.Empty;
            negativeButton = negativeButton ?? String.Empty;
            var dialog = new ButtonDialog(window_context, title, message, positiveButton, neutralButton, negativeButton);
            dialog.Done += (s, e) => on_result(e.Value);
            // Opening is posted to the main thread so callers may run on any thread.
            Device.BeginInvokeOnMainThread(() => window_context.GetNavigation().OpenDialog(dialog));
        }
    }

    public class ButtonDialogEventArgs : EventArgs
    {
        public string Value { get; set; }

        public ButtonDialogEventArgs(string value)
        {
            Value = value;
        }
    }
}
