namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// Flash mode of a camera view: Torch keeps the light on, RedEye fires the red-eye reduction
    /// flash when needed.
    /// </summary>
    public enum CameraFlash
    {
        Off,
        On,
        Torch,
        Auto,
        RedEye,
    }
}
