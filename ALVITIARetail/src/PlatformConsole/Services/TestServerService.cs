/*
 * Runs a minimal HTTP/1.0 server on the loopback interface that lets a local test client drive the
 * application. Start keeps a background loop alive that recreates the listener 500 ms after it
 * stops or fails. Each accepted connection is handled on its own task: the request line is parsed
 * into a path, a few fixed paths are answered directly, and any other path is wrapped as a
 * protocol message, passed to the worker together with the first root page, and the serialized
 * response is returned as JSON.
 */
using Framework.UITest;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ALVITIA.PlatformConsole.Services
{
    public class TestServerService : BaseService
    {
        /// <summary>
        /// Checked only between accepts, so clearing it ends the accept loop after the next
        /// connection arrives; Start then opens a new listener.
        /// </summary>
        public bool Listen { get; set; } = true;

        public void Start(int port)
        {
            Tasks.Forget(Task.Run(async () =>
            {
                // The loop never ends; the listener is restarted for the life of the process.
                while (true)
                {
                    Console.WriteLine($"start listener: {port}");
                    try
                    {
                        await StartListener(port).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        var message = e.ToString();
                        if (e is SocketException)
                        {
                            // Socket errors, such as a port already in use, are shortened to their
                            // message and the service type rather than a full stack trace.
                            message = $"{e.Message} ({GetType().Name})";
                        }
                        Console.WriteLine(message);
                    }
                    Console.WriteLine($"stop listener: {port}");
                    await Task.Delay(500).ConfigureAwait(false);
                }
            }));
        }

        private async Task StartListener(int port)
        {
            TcpListener listener = null;
            try
            {
                // Binding to loopback accepts connections from the local machine only.
                listener = new TcpListener(new IPEndPoint(IPAddress.Loopback, port));
                listener.Start();

                while (Listen)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    // The client is not awaited, so a slow request does not block the next accept.
                    Tasks.Forget(Task.Run(async () => await _handleClientInThread(client)));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            finally
            {
                try
                {
                    listener?.Stop();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        private async Task _handleClientInThread(TcpClient client)
        {
            try
            {
                using (client)
                {
                    var stream = client.GetStream();
                    var reader = new System.IO.StreamReader(stream);

                    var firstLine = await reader.ReadLineAsync().ConfigureAwait(false);
                    // The remaining header lines are read and discarded until the blank line; any
                    // request body is ignored.
                    while (!string.IsNullOrEmpty(await reader.ReadLineAsync().ConfigureAwait(false)))
                    {
                    }

                    var buffer = new byte[0];
                    var contentType = "";

                    // For "GET /ping?x=1 HTTP/1.0" the path token "/ping?x=1" becomes request
                    // "ping". If the client closes before sending a line, firstLine is null, the
                    // Split throws, and the outer catch logs it.
                    var request = firstLine.Split(' ').Skip(1).FirstOrDefault()?.Split('?').FirstOrDefault()?.Trim('/') ?? string.Empty;
                    var parameters = firstLine.Split(' ').Skip(1).FirstOrDefault()?.Split('?').Skip(1).FirstOrDefault()?.Trim(new char[]{'/', '?'}).Split('&') ?? new string[]{};

                    Log.Information("Request: {0}", new { firstLine, request }.ToJson());

                    // Matching is by prefix, so "pingx" is also answered as ping.
                    if (request.StartsWith("favicon.ico"))
                    {
                        buffer = Convert.FromBase64String(IconResources.FAVICON_BASE64);
                        contentType = "image/x-icon";
                    }
                    else if (request.StartsWith("ping"))
                    {
                        buffer = System.Text.Encoding.UTF8.GetBytes(new { testItemID = string.Empty, response="pong" }.ToJson(false, true, true));
                        contentType = "application/json; charset=UTF-8";
                    }
                    else if (request.StartsWith("exit"))
                    {
                        // Ends the process with code 0 without writing any response.
                        Environment.Exit(0);
                    }
                    else 
                    {
                        var context = ALVITIA.Forms.RootPageControl.FirstInstance;
                        if (context != null)
                        {
                            // Each forwarded request takes the next value of the shared message
                            // counter as its ID and is rewritten into an HTTP/1.0 GET line for the
                            // worker.
                            var msg = new ProtocolMessage
                            {
                                ID = ++ProtocolMessage.MessageCounter,
                                Message = "GET " + request + " HTTP/1.0"
                            };

                            var response = await Worker.HandleMessageAsync(context, msg).ConfigureAwait(false);
                            var text = response.Serialize();
                            buffer = System.Text.Encoding.UTF8.GetBytes(text.ToUnicodeLettersAndAscii());
                            contentType = "application/json; charset=UTF-8";
                        }
                        else 
                        {
                            var text = new ResponseObject { Error = "No window context in TestServerService" }.Serialize();
                            buffer = System.Text.Encoding.UTF8.GetBytes(text.ToUnicodeLettersAndAscii());
                            contentType = "application/json; charset=UTF-8";
                        }
                    }

                    // Every answered request gets status 200, including the no-context error;
                    // Content-Length is the byte length of the UTF-8 body, not its character
                    // count.
                    var headerString = string.Format("HTTP/1.0 200 OK\r\nContent-Type: {0}\r\nContent-Length: {1}\r\n\r\n",
                        contentType, buffer.Length);

                    var header = System.Text.Encoding.UTF8.GetBytes(headerString);

                    // The header is written and flushed before the body; disposing the client
                    // afterwards closes the connection, which is how the HTTP/1.0 reply ends.
                    await stream.WriteAsync(header, 0, header.Length).ConfigureAwait(false);
                    await stream.FlushAsync().ConfigureAwait(false);
                    await stream.WriteAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
                    await stream.FlushAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
    }
}
