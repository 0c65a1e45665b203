using System.IO;
using ALVITIA.Zlib;

namespace ALVITIA.Compression
{
    /// <summary>
    /// An lzip stream (LZMA, the format the server packs prepared databases in), on SharpCompress.
    /// </summary>
    public sealed class LZipStream : Stream
    {
        private readonly SharpCompress.Compressors.LZMA.LZipStream _inner;

        public LZipStream(Stream stream, CompressionMode mode)
        {
            _inner = new SharpCompress.Compressors.LZMA.LZipStream(stream,
                mode == CompressionMode.Compress ? SharpCompress.Compressors.CompressionMode.Compress : SharpCompress.Compressors.CompressionMode.Decompress);
        }

        public override bool CanRead => _inner.CanRead;
        public override bool CanSeek => false;
        public override bool CanWrite => _inner.CanWrite;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count) => _inner.Read(buffer, offset, count);
        public override void Write(byte[] buffer, int offset, int count) => _inner.Write(buffer, offset, count);
        public override void Flush() => _inner.Flush();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
