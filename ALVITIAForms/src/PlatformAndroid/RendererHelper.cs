/*
 * Answers whether the device runs API level 21 or later. The check runs on first read and is
 * cached in a nullable field for every later read.
 */
using Android.OS;

namespace ALVITIA.PlatformAndroid
{
    public static class RendererHelper
    {
        private static bool? isLollipopOrNewer;

        public static bool IsLollipopOrNewer
        {
            get
            {
                if (!isLollipopOrNewer.HasValue)
                {
                    isLollipopOrNewer = (int) Build.VERSION.SdkInt >= 21; //5.0
                }

                return isLollipopOrNewer.Value;
            }
        }
    }
}
