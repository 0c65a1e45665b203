using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The device has no complete user yet: the user logs in online once (the user name and
    /// password given at setup are filled in); the user found becomes the device's user, the
    /// servers the account server lists for it are learnt and the user logged in on them, and the
    /// start goes on from the first page (after a change of the password where it has expired).
    /// </summary>
    public sealed class UserVerifyLoginPage : PageControl, IPermissionsDisable
    {
        private readonly Entry _entry_user;
        private readonly Entry _entry_password;
        private readonly TextControl _text_error;

        public UserVerifyLoginPage(IWindowContext window_context, (string username, string password) auto_user)
            : base(window_context, "#verify login")
        {
            IsDeserializable = false;

            _entry_user = new Entry { Placeholder = "#user name".Translate(), Text = auto_user.username ?? string.Empty };
            _entry_password = new Entry { Placeholder = "#password".Translate(), IsPassword = true, Text = auto_user.password ?? string.Empty };
            _text_error = new TextControl(window_context) { TextColorNormal = Color.Red, LineBreakMode = LineBreakMode.WordWrap };
            var button = new TextButton(window_context)
            {
                ColorType = ColorType.Accent,
                Text = "#login".Translate(),
                ClickedCommand = new Command(async () => await VerifyAsync(_entry_user.Text ?? string.Empty, _entry_password.Text ?? string.Empty)),
            };

            Content = new StackLayout
            {
                Padding = 20,
                Spacing = 10,
                Children = { _entry_user, _entry_password, button, _text_error },
            };
        }

        public async Task<bool> VerifyAsync(string user_name, string password)
        {
            var response = await Wrapper.Get<OnlineAuthenticationService>().TryAuthenticateOnlineAsync(user_name.Trim(), password);
            var user = response.is_password_correct_somewhere ? User.Join(Wrapper, response.GetStandardUserObjects()) : null;
            if (user == null)
            {
                _text_error.Text = (!response.servers_reachable_atleast_one ? "#no server is reachable" : "#user name or password is not correct").Translate();
                return false;
            }

            var details = Wrapper.AuthenticationDetails;
            details.DeviceUser = user;
            details.DevicePassword = password;

            // The account server lists the user's other servers; the user is logged in there too.
            var servers = Wrapper.Get<ServerService>();
            await Task.Run(() =>
            {
                servers.TryRetrieveDynamicServerList();
                servers.TryAuthenticationOnDynamicServers();
            });
            if (!await LoginPage.ChangeIfPasswordExpiredAsync(_window_context, response.ToConnectivity(), password, () => global::BuildConfig.Instance.NavigateToFirstPage(_window_context)))
                global::BuildConfig.Instance.NavigateToFirstPage(_window_context);
            return true;
        }
    }
}
