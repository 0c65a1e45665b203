using System.Net;
using System.Net.Sockets;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Standard
{
    public class StandardHttpServiceTests
    {
        [Fact]
        public void RefusedConnectionIsReportedAsConnectionRefused()
        {
            // A port that was free a moment ago: nothing listens there.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<StandardHttpService>();
            var request = HttpRequest.Create(wrapper, $"http://127.0.0.1:{port}/app/api/ping");

            var exception = Assert.Throws<StandardHttpException>(() => request.Post());
            Assert.Equal(NetworkStatus.ConnectionRefused, exception.NetworkStatus);
        }
    }
}
