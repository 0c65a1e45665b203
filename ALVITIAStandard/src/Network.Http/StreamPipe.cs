using System.IO;

namespace ALVITIA.Network.Http
{
    /// <summary>
    /// A pipe over a stream (a response body being received).
    /// </summary>
    public sealed class StreamPipe : IReadOnlyPipe
    {
        private readonly Stream _stream;

        public StreamPipe(Stream stream)
        {
            _stream = stream;
        }

        public int ReadByteBlocking() => _stream.ReadByte();

        public void ReadBytesBlocking(byte[] buffer, int length, out int count_read, out bool is_end)
        {
            count_read = 0;
            is_end = false;
            while (count_read < length)
            {
                var read = _stream.Read(buffer, count_read, length - count_read);
                if (read == 0)
                {
                    is_end = true;
                    return;
                }
                count_read += read;
            }
        }
    }
}
