using System.IO;
using System.Text;

namespace ALVITIA.Network.Http
{
    /// <summary>
    /// The successful answer to an <see cref="HttpRequest"/>; read its body once.
    /// </summary>
    public sealed class HttpResponse : IDisposable
    {
        private readonly System.Net.Http.HttpResponseMessage _message;
        private readonly Stream _body;

        internal HttpResponse(System.Net.Http.HttpResponseMessage message, Stream body)
        {
            _message = message;
            _body = body;
        }

        public int StatusCode => (int)_message.StatusCode;

        public Stream ReadAsStream() => _body;

        public string ReadAsString()
        {
            using (var reader = new StreamReader(_body, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        public IReadOnlyPipe ReadAsPipe() => new StreamPipe(_body);

        /// <summary>
        /// Waits until the answer has arrived in full (reads what is left of the body) and gives
        /// the response back, to be disposed.
        /// </summary>
        public HttpResponse Wait()
        {
            _body.CopyTo(Stream.Null);
            return this;
        }

        public void Dispose()
        {
            _body.Dispose();
            _message.Dispose();
        }
    }
}
