using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace ALVITIA.Network.Http
{
    /// <summary>
    /// Sends the app's requests (form POSTs) and turns failures into
    /// <see cref="StandardHttpException"/> with the matching <see cref="NetworkStatus"/>.
    /// Platforms override the user agent.
    /// </summary>
    public class StandardHttpService : BaseService
    {
        private static readonly ConcurrentDictionary<int, HttpClient> _clients = new ConcurrentDictionary<int, HttpClient>();

        /// <summary>
        /// How long connecting may take where the request does not say.
        /// </summary>
        public static int DefaultConnectTimeoutMilliseconds { get; set; } = 15000;

        public virtual string GetUserAgent(string url)
        {
            var app_name = global::Platform.ApplicationDetails?.AppNameShort ?? "app";
            var version = global::Platform.MSBuild.AppVersionName;
            var operating_system = global::Platform.OperatingSystem;
            return $"{app_name}/{version} {operating_system}";
        }

        public HttpResponse Send(HttpRequest request, bool read_body)
        {
            var connect_timeout = request.ConnectTimeoutMilliseconds > 0 ? request.ConnectTimeoutMilliseconds : DefaultConnectTimeoutMilliseconds;
            var client = _clients.GetOrAdd(connect_timeout, ms => new HttpClient(new SocketsHttpHandler
            {
                ConnectTimeout = TimeSpan.FromMilliseconds(ms),
                AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate,
            })
            {
                Timeout = Timeout.InfiniteTimeSpan,
            });

            var cancellation = request.TotalTimeoutMilliseconds > 0 ? new CancellationTokenSource(request.TotalTimeoutMilliseconds) : new CancellationTokenSource();
            var message = new HttpRequestMessage(HttpMethod.Post, request.FullUrl)
            {
                Content = new FormUrlEncodedContent(request.Params),
            };
            message.Headers.TryAddWithoutValidation("User-Agent", GetUserAgent(request.Url));

            HttpResponseMessage response;
            try
            {
                response = client.SendAsync(message, read_body ? HttpCompletionOption.ResponseContentRead : HttpCompletionOption.ResponseHeadersRead, cancellation.Token)
                    .GetAwaiter().GetResult();
            }
            catch (OperationCanceledException ex)
            {
                throw new StandardHttpException(NetworkStatus.Timeout, $"Timeout: {request.Url}", 0, ex);
            }
            catch (HttpRequestException ex)
            {
                throw new StandardHttpException(_status(ex), $"{ex.Message}: {request.Url}", 0, ex);
            }

            if (!response.IsSuccessStatusCode)
            {
                var status_code = (int)response.StatusCode;
                response.Dispose();
                throw new StandardHttpException(NetworkStatus.WebErrorOccured, $"HTTP {status_code}: {request.Url}", status_code);
            }

            var transfer_log = request.Wrapper.Services.Get(typeof(IHttpTransferLogService), canFail: false) as IHttpTransferLogService;
            transfer_log?.AddUploaded(message.Content.Headers.ContentLength ?? 0);
            Stream body = new LowSpeedStream(response.Content.ReadAsStream(cancellation.Token), request.LowSpeedLimit, read => transfer_log?.AddDownloaded(read));
            return new HttpResponse(response, body);
        }

        private static NetworkStatus _status(HttpRequestException ex)
        {
            var socket = ex.InnerException as SocketException ?? ex.InnerException?.InnerException as SocketException;
            switch (socket?.SocketErrorCode)
            {
                case SocketError.ConnectionRefused:
                    return NetworkStatus.ConnectionRefused;
                case SocketError.HostNotFound:
                case SocketError.TryAgain:
                case SocketError.NoData:
                    return NetworkStatus.ResolveDNSFailure;
                case SocketError.NetworkUnreachable:
                case SocketError.HostUnreachable:
                    return NetworkStatus.CustomConnectivityNoRoute;
                case SocketError.TimedOut:
                    return NetworkStatus.Timeout;
                case SocketError.ConnectionReset:
                case SocketError.ConnectionAborted:
                    return NetworkStatus.ConnectionLost;
                case SocketError.NetworkDown:
                    return NetworkStatus.NoConnection;
                default:
                    return ex.InnerException is IOException ? NetworkStatus.ConnectionLost : NetworkStatus.WebErrorOccured;
            }
        }
    }
}
