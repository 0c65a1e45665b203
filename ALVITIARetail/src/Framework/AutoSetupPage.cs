using System;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// First start without a user on the device: asks for the user name and password the app is
    /// set up with and hands them on through the callback.
    /// </summary>
    public sealed class AutoSetupPage : PageControl, IPermissionsDisable
    {
        private readonly Entry _entry_user;
        private readonly Entry _entry_password;
        private readonly TextControl _text_error;

        public AutoSetupPage(IWindowContext window_context, Action<(string username, string password)> on_setup)
            : base(window_context, "#setup")
        {
            IsDeserializable = false;

            _entry_user = new Entry { Placeholder = "#user name".Translate() };
            _entry_password = new Entry { Placeholder = "#password".Translate(), IsPassword = true };
            _text_error = new TextControl(window_context) { TextColorNormal = Color.Red, LineBreakMode = LineBreakMode.WordWrap };
            var button = new TextButton(window_context)
            {
                ColorType = ColorType.Accent,
                Text = "#next".Translate(),
                ClickedCommand = new Command(() =>
                {
                    var user_name = (_entry_user.Text ?? string.Empty).Trim();
                    if (user_name.Length == 0 || string.IsNullOrEmpty(_entry_password.Text))
                    {
                        _text_error.Text = "#enter user name and password".Translate();
                        return;
                    }
                    on_setup?.Invoke((user_name, _entry_password.Text));
                }),
            };

            Content = new StackLayout
            {
                Padding = 20,
                Spacing = 10,
                Children = { _entry_user, _entry_password, button, _text_error },
            };
        }
    }
}
