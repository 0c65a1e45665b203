namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// How camera views are built: with ForceCameraApi1 set, a camera view uses the old camera API
    /// with a SurfaceView preview even where Camera2 is available.
    /// </summary>
    public static class CameraViewConfig
    {
        public static bool ForceCameraApi1 { get; set; }

        public static bool ShouldForceCameraApi1()
        {
            return ForceCameraApi1;
        }
    }
}
