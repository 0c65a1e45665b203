using System.Threading;

namespace ALVITIA.Network.Http
{
    /// <summary>
    /// Counts the bytes <see cref="StandardHttpService"/> sends and receives.
    /// </summary>
    public class HttpTransferLogService : BaseService, IHttpTransferLogService
    {
        private long _bytes_downloaded;
        private long _bytes_uploaded;

        public long BytesDownloaded => Interlocked.Read(ref _bytes_downloaded);
        public long BytesUploaded => Interlocked.Read(ref _bytes_uploaded);
        public BandwidthMeter SpeedDownload { get; } = new BandwidthMeter();
        public BandwidthMeter SpeedUpload { get; } = new BandwidthMeter();

        public void AddDownloaded(long bytes)
        {
            Interlocked.Add(ref _bytes_downloaded, bytes);
            SpeedDownload.Add(bytes);
        }

        public void AddUploaded(long bytes)
        {
            Interlocked.Add(ref _bytes_uploaded, bytes);
            SpeedUpload.Add(bytes);
        }
    }
}
