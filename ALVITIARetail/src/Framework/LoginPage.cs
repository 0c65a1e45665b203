using System;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Sign-in: the device user signs in again with the stored password (works offline); other
    /// credentials are checked online on all servers and, when accepted, become the device and
    /// current user. Success opens the edition's main page (the change of the password where the
    /// servers say it has expired).
    /// </summary>
    public sealed class LoginPage : PageControl, IPermissionsDisable
    {
        private readonly Entry _entry_user;
        private readonly Entry _entry_password;
        private readonly TextControl _text_error;

        public LoginPage(IWindowContext window_context) : base(window_context, "#login")
        {
            IsDeserializable = false;

            _entry_user = new Entry { Placeholder = "#user name".Translate(), Text = Wrapper.AuthenticationDetails.DeviceUser?.user_name_default ?? string.Empty };
            _entry_password = new Entry { Placeholder = "#password".Translate(), IsPassword = true };
            _text_error = new TextControl(window_context) { TextColorNormal = Color.Red, LineBreakMode = LineBreakMode.WordWrap };
            var button = new TextButton(window_context)
            {
                ColorType = ColorType.Accent,
                Text = "#login".Translate(),
                ClickedCommand = new Command(async () => await LoginAsync(_entry_user.Text ?? string.Empty, _entry_password.Text ?? string.Empty)),
            };

            Content = new StackLayout
            {
                Padding = 20,
                Spacing = 10,
                Children = { _entry_user, _entry_password, button, _text_error },
            };
        }

        public static async Task NavigateToLoginPageAsync(IWindowContext window_context)
        {
            await window_context.GetNavigation().NavigateToAsync(new LoginPage(window_context), NavigationFlags.ClearHistory);

            // the link the app was opened with (set by the platform's start) goes to the edition's router
            if (!string.IsNullOrEmpty(FormsApplication.LinkUrl))
                BuildConfig.Instance.RouteLink(window_context, FormsApplication.LinkUrl);
        }

        /// <summary>
        /// Returns whether the sign-in succeeded; on failure the reason is shown on the page.
        /// </summary>
        public async Task<bool> LoginAsync(string user_name, string password)
        {
            var details = Wrapper.AuthenticationDetails;
            var device_user = details.DeviceUser;

            if (device_user != null && !string.IsNullOrEmpty(password)
                && user_name == device_user.user_name_default && password == details.DevicePassword)
            {
                details.CurrentUser = device_user;
                details.CurrentPassword = password;
            }
            else
            {
                var response = await Wrapper.Get<OnlineAuthenticationService>().TryAuthenticateOnlineAsync(user_name, password);
                var user = response.is_password_correct_somewhere ? User.Join(Wrapper, response.GetStandardUserObjects()) : null;
                if (user == null)
                {
                    _text_error.Text = (!response.servers_reachable_atleast_one ? "#no server is reachable" : "#user name or password is not correct").Translate();
                    return false;
                }

                details.DeviceUser = user;
                details.DevicePassword = password;
                details.CurrentUser = user;
                details.CurrentPassword = password;

                // The account server lists the user's other servers; the user is logged in there too.
                var servers = Wrapper.Get<ServerService>();
                await Task.Run(() =>
                {
                    servers.TryRetrieveDynamicServerList();
                    servers.TryAuthenticationOnDynamicServers();
                });
            }

            Wrapper.Get<PingService>().Clear();
            await BuildConfig.Instance.NavigateToMainPageAsync(_window_context);
            Tasks.Forget(_changeExpiredPasswordAsync(password));
            return true;
        }

        /// <summary>
        /// The servers' answer for the signed-in user (in the background, so that the sign-in works
        /// offline without waiting): an expired password is shown and leads to its change, the
        /// main page follows the change.
        /// </summary>
        private async Task _changeExpiredPasswordAsync(string password)
        {
            var connectivity = await Task.Run(() => Wrapper.Get<PingService>().CheckConnectivityAsync());
            await ChangeIfPasswordExpiredAsync(_window_context, connectivity, password, () => Tasks.Forget(BuildConfig.Instance.NavigateToMainPageAsync(_window_context)));
        }

        /// <summary>
        /// Where the servers' answer says the device user's password has expired, shows it and
        /// opens the change of the password, which goes on with <paramref name="on_changed"/>.
        /// Returns whether it had expired.
        /// </summary>
        public static Task<bool> ChangeIfPasswordExpiredAsync(IWindowContext window_context, Connectivity connectivity, string password, Action on_changed)
        {
            return MainThread.Of(window_context.Wrapper).InvokeOnMainThreadAsync(async () =>
            {
                if (!connectivity.ShowErrorIfPasswortIsExpired(window_context))
                    return false;
                await window_context.GetNavigation().NavigateToAsync(new ALVITIA.Retail.UserChangePasswordPage(window_context, window_context.Wrapper.AuthenticationDetails.DeviceUser, password,
                    "#your password has expired".Translate(), on_changed), NavigationFlags.ClearHistory);
                return true;
            });
        }
    }
}
