namespace ALVITIA.Network.Http
{
    /// <summary>
    /// What the app sent and received over HTTP since it started.
    /// </summary>
    public interface IHttpTransferLogService : ALVITIA.Standard.IService
    {
        long BytesDownloaded { get; }
        long BytesUploaded { get; }
        BandwidthMeter SpeedDownload { get; }
        BandwidthMeter SpeedUpload { get; }

        void AddDownloaded(long bytes);
        void AddUploaded(long bytes);
    }
}
