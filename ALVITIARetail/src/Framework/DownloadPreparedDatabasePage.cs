using System.Threading.Tasks;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The device has a user but no usable database yet: downloads the prepared database from the
    /// servers, then opens the login. Without a prepared database (the download step logs
    /// "Continue with full sync.") the device user's essential sync stores the user and its
    /// essential tables, the login opens too and the first full sync fills the rest; offline the
    /// download can be tried again.
    /// </summary>
    public sealed class DownloadPreparedDatabasePage : PageControl, IPermissionsDisable
    {
        private readonly TextControl _text_status;
        private readonly TextButton _button_retry;

        public DownloadPreparedDatabasePage(IWindowContext window_context)
            : base(window_context, "#download database")
        {
            IsDeserializable = false;

            _text_status = new TextControl(window_context) { LineBreakMode = LineBreakMode.WordWrap };
            _button_retry = new TextButton(window_context)
            {
                Text = "#retry".Translate(),
                IsVisible = false,
                ClickedCommand = new Command(() => Tasks.Forget(DownloadAsync())),
            };
            Content = new StackLayout
            {
                Padding = 20,
                Spacing = 10,
                Children = { _text_status, _button_retry },
            };

            Tasks.Forget(DownloadAsync());
        }

        public async Task<bool> DownloadAsync()
        {
            _set("#downloading the database ...", false);
            var logger = new SyncLoggerCollection(_window_context, new SyncLoggerTarget(_ => { }));
            var ok = await Wrapper.Get<SyncService>().GetPreparedDatabaseProcess(logger).RunAsync(true);
            if (ok)
            {
                await DatabaseSetup.SetupDatabaseAccessAsync(Wrapper);
                ok = DatabaseSetup.HasValidDatabase(Wrapper);
            }
            if (!ok && !Wrapper.Get<PingService>().IsOnlineProbably())
            {
                _set("#the database could not be downloaded", true);
                return false;
            }
            if (!ok)
                await Wrapper.Get<OnlineAuthenticationService>().CheckPasswordAndStoreOnlineUserObjectAndSyncUsersAsync(_window_context, Wrapper.AuthenticationDetails.DeviceUser.user_name_default, Wrapper.AuthenticationDetails.DevicePassword);
            await MainThread.Of(Wrapper).InvokeOnMainThreadAsync(async () => await LoginPage.NavigateToLoginPageAsync(_window_context));
            return true;
        }

        private void _set(string status, bool can_retry)
        {
            MainThread.Of(Wrapper).BeginInvokeOnMainThread(() =>
            {
                _text_status.Text = status.Translate();
                _button_retry.IsVisible = can_retry;
            });
        }
    }
}
