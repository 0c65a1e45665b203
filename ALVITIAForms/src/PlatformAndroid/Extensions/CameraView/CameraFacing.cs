namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// Which camera a camera view uses; numbered like Android.Hardware.CameraFacing, which the old
    /// camera API compares it with.
    /// </summary>
    public enum CameraFacing
    {
        Back = 0,
        Front = 1,
    }
}
