namespace ALVITIA.Standard
{
    /// <summary>
    /// The graphics hardware a wrapper's renderer found.
    /// </summary>
    public sealed class HardwareGraphicsInfo
    {
        public string HardwareGraphicsVersion { get; set; } = string.Empty;
        public string HardwareGraphicsVendor { get; set; } = string.Empty;
        public string HardwareGraphicsRenderer { get; set; } = string.Empty;
        public int HardwareGraphicsTextureSize { get; set; }
    }
}
