namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// A JPEG taken by the camera and the clockwise rotation, in degrees, that shows it upright.
    /// </summary>
    public delegate void OnPictureTakenDelegate(byte[] data, int rotation_degrees);

    /// <summary>
    /// Focus (and exposure) locked: the picture is being taken.
    /// </summary>
    public delegate void OnFocusLockedDelegate();

    /// <summary>
    /// A preview frame in NV21 (YUV 4:2:0), its size and the rotation that shows it upright.
    /// </summary>
    public delegate void OnFrameDelegate(byte[] data, int width, int height, int rotation_degrees);

    /// <summary>
    /// Receiver of a camera implementation's results (the camera view): read at each result, so
    /// handlers set later are used.
    /// </summary>
    public interface ICameraViewCallbacks
    {
        OnPictureTakenDelegate HandlePictureTaken { get; }
        OnFocusLockedDelegate HandleFocusLocked { get; }
        OnFrameDelegate HandleFrame { get; }
    }
}
