using System.IO;

namespace ALVITIA.Zlib
{
    /// <summary>
    /// A gzip stream (RFC 1952) on .NET's own implementation.
    /// </summary>
    public sealed class GZipStream : System.IO.Compression.GZipStream
    {
        public GZipStream(Stream stream, CompressionMode mode, bool leaveOpen = false)
            : base(stream, (System.IO.Compression.CompressionMode)mode, leaveOpen)
        {
        }
    }
}
