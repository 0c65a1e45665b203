/*
 * Wraps a TcpClient, reading its local and remote endpoints once at construction and handing out
 * the same network stream for both input and output; disposing the adapter disposes the client.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Framework.UITest {
  public class TcpClientAdapter : IDisposable {
    private readonly TcpClient tcpClient;

    public IPEndPoint LocalEndPoint { get; private set; }

    public IPEndPoint RemoteEndPoint { get; private set; }

    /// <summary>
    /// The endpoints are captured here and never refreshed afterwards.
    /// </summary>
    public TcpClientAdapter(TcpClient tcpClient) {
      this.tcpClient = tcpClient;
      this.LocalEndPoint = (IPEndPoint)tcpClient.Client.LocalEndPoint;
      this.RemoteEndPoint = (IPEndPoint)tcpClient.Client.RemoteEndPoint;
    }

    public Stream GetInputStream() => tcpClient.GetStream();

    public Stream GetOutputStream() => tcpClient.GetStream();

    public void Dispose() {
      tcpClient.Dispose();
    }
  }
}
