/*
 * Adapts FFImageLoading's IMiniLogger to the app's Log, prefixing each message with
 * "FFImageLoading:"; all three methods, errors included, write at Debug level.
 */
using FFImageLoading.Helpers;
using System;

namespace ALVITIA.PlatformAndroid
{
    public class FFImageLoadingLogger : IMiniLogger
    {
        public void Debug(string message)
        {
            Log.Debug("FFImageLoading: {0}", message);
        }

        public void Error(string errorMessage)
        {
            Log.Debug("FFImageLoading: {0}", errorMessage);
        }

        public void Error(string errorMessage, Exception ex)
        {
            Log.Debug("FFImageLoading: {0}, {1}", errorMessage, ex);
        }
    }
}
