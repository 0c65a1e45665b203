using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Network.Http;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Answers whether the servers can be reached and the device user is signed in on them. The
    /// answer of a check (an online authentication on every server) is kept for a minute, until
    /// Clear is called.
    /// </summary>
    public sealed class PingService : BaseService
    {
        private static readonly TimeSpan _cache_duration = TimeSpan.FromMinutes(1);

        private readonly object _lock = new object();
        private Connectivity? _last;
        private DateTime _last_time;

        /// <summary>
        /// True when the operating system reports a network interface that is up (loopback aside).
        /// </summary>
        public bool IsOnlineProbably(BaseSyncDiagnostics diag = null)
        {
            var online = _upInterfaces().Any() || NetworkInterface.GetIsNetworkAvailable();
            if (!online)
            {
                diag?.Warning("The operating system reports no network.");
            }
            return online;
        }

        /// <summary>
        /// True on Wi-Fi or a wired network (not a metered mobile connection).
        /// </summary>
        public bool HasWifiProbably()
        {
            return _upInterfaces().Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || n.NetworkInterfaceType == NetworkInterfaceType.Ethernet);
        }

        private static NetworkInterface[] _upInterfaces()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .ToArray();
            }
            catch (Exception ex)
            {
                Log.Warning($"Network interfaces could not be listed: {ex.Message}");
                return Array.Empty<NetworkInterface>();
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _last = null;
            }
        }

        public async Task<Connectivity> CheckConnectivityAsync(BaseSyncDiagnostics diag = null)
        {
            lock (_lock)
            {
                if (_last.HasValue && DateTime.UtcNow - _last_time < _cache_duration)
                {
                    return _last.Value;
                }
            }

            Connectivity result;
            PingDiagnostics diag_ping = null;
            diag?.AddChild(out diag_ping);
            if (!IsOnlineProbably(diag))
            {
                result = new Connectivity { NetworkStatus = NetworkStatus.Offline, Message = "offline" };
            }
            else
            {
                try
                {
                    var response = await _wrapper.Get<OnlineAuthenticationService>().TryAuthenticateOnlineAsync(diag);
                    result = response.ToConnectivity();
                }
                catch (Exception ex)
                {
                    result = new Connectivity { NetworkStatus = NetworkStatus.WebErrorOccured, Exception = ex, Message = ex.Message };
                }
            }
            diag_ping?.Set(result);

            lock (_lock)
            {
                _last = result;
                _last_time = DateTime.UtcNow;
            }
            return result;
        }

        public bool ShowErrorDialog(IWindowContext window_context, Connectivity connectivity)
        {
            if (connectivity.Ok)
            {
                return false;
            }

            string message;
            if (connectivity.CaptivePortal)
                message = "#the network requires a sign-in (captive portal)";
            else if (connectivity.NotAuthenticated)
                message = "#user name or password is not correct";
            else if (connectivity.PasswordExpired)
                message = "#your password has expired";
            else
                message = "#the server is not reachable";

            Dialogs.OpenMessageBox(window_context, message.Translate());
            return true;
        }

        public bool ShowErrorIfLocalPasswortIsOutdated(IWindowContext window_context, Connectivity connectivity)
        {
            if (!connectivity.NotAuthenticatedWrongPassword)
            {
                return false;
            }

            Dialogs.OpenMessageBox(window_context, "#the password was changed on the server, please log in again".Translate());
            return true;
        }

        public bool ShowErrorIfPasswortIsExpired(IWindowContext window_context, Connectivity connectivity)
        {
            if (!connectivity.PasswordExpired)
            {
                return false;
            }

            Dialogs.OpenMessageBox(window_context, "#your password has expired".Translate());
            return true;
        }
    }
}
