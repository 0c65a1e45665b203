using ALVITIA.Forms;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// Fixed values of the camera view: the aspect ratio it starts with (the sensors' 4:3) and the
    /// display rotations, in degrees, that are landscape.
    /// </summary>
    public static class Constants
    {
        public static readonly AspectRatio DEFAULT_ASPECT_RATIO = new AspectRatio(4, 3);

        public const int LANDSCAPE_90 = 90;

        public const int LANDSCAPE_270 = 270;
    }
}
