using System.Net;

namespace ALVITIA.Network.Http
{
    public static class WebExceptionExtensions
    {
        /// <summary>
        /// The network status a failed web request stands for.
        /// </summary>
        public static NetworkStatus FromException(this WebException exception)
        {
            switch (exception?.Status)
            {
                case WebExceptionStatus.Timeout:
                    return NetworkStatus.Timeout;
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.ProxyNameResolutionFailure:
                    return NetworkStatus.ResolveDNSFailure;
                case WebExceptionStatus.ConnectFailure:
                    return NetworkStatus.ConnectionRefused;
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.KeepAliveFailure:
                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.SendFailure:
                    return NetworkStatus.ConnectionLost;
                case WebExceptionStatus.ProtocolError:
                    return NetworkStatus.WebErrorOccured;
                default:
                    return NetworkStatus.NoConnection;
            }
        }
    }
}
