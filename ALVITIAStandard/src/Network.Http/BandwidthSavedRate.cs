namespace ALVITIA.Network.Http
{
    /// <summary>
    /// The transfer rate of one second.
    /// </summary>
    public readonly struct BandwidthSavedRate
    {
        public BandwidthSavedRate(DateTime time, double bytes_per_second)
        {
            Time = time;
            BytesPerSecond = bytes_per_second;
        }

        public DateTime Time { get; }
        public double BytesPerSecond { get; }
    }
}
