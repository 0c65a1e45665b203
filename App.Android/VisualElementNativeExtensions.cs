using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ALVITIA.PlatformAndroid
{
    public static class VisualElementNativeExtensions
    {
        /// <summary>
        /// The Android view that draws the element: its renderer's view, or null while it has none.
        /// </summary>
        public static Android.Views.View GetNativeView(this VisualElement element)
            => Xamarin.Forms.Platform.Android.Platform.GetRenderer(element)?.View;
    }
}
