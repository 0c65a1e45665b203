// The platform renderers of 004 and 006, exported for Xamarin.Forms (SmtImageWithTouch's renderer exports itself).
[assembly: Xamarin.Forms.ExportRenderer(typeof(ALVITIA.Forms.CameraControl), typeof(ALVITIA.PlatformAndroid.CameraControlRenderer_Android))]
