using System.Diagnostics;
using System.IO;

namespace ALVITIA.Network.Http
{
    /// <summary>
    /// A response body that fails with <see cref="NetworkStatus.Timeout"/> when, over a window of
    /// the given seconds, fewer than the given bytes a second arrive, and with
    /// <see cref="NetworkStatus.ConnectionLost"/> when the connection breaks; reports each read's
    /// byte count.
    /// </summary>
    internal sealed class LowSpeedStream : Stream
    {
        private readonly Stream _inner;
        private readonly int _bytes_per_second;
        private readonly int _window_seconds;
        private readonly Stopwatch _window = Stopwatch.StartNew();
        private long _window_bytes;

        private readonly Action<int> _counted;

        public LowSpeedStream(Stream inner, (int speed_bps, int speed_time_seconds) limit, Action<int> counted)
        {
            _inner = inner;
            _counted = counted;
            _bytes_per_second = limit.speed_bps;
            _window_seconds = limit.speed_time_seconds;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read;
            try
            {
                read = _inner.Read(buffer, offset, count);
            }
            catch (IOException ex)
            {
                throw new StandardHttpException(NetworkStatus.ConnectionLost, "Connection lost while receiving: " + ex.Message, 0, ex);
            }
            catch (OperationCanceledException ex)
            {
                throw new StandardHttpException(NetworkStatus.Timeout, "Timeout while receiving", 0, ex);
            }
            _counted?.Invoke(read);
            _check(read);
            return read;
        }

        private void _check(int read)
        {
            if (_bytes_per_second <= 0 || _window_seconds <= 0)
                return;
            _window_bytes += read;
            if (_window.Elapsed.TotalSeconds < _window_seconds)
                return;
            if (read > 0 && _window_bytes < (long)_bytes_per_second * _window_seconds)
                throw new StandardHttpException(NetworkStatus.Timeout, $"Transfer slower than {_bytes_per_second} bytes/s for {_window_seconds} s");
            _window_bytes = 0;
            _window.Restart();
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
