/*
 * Forwards Trace output to the app log. Messages containing "property not found" are logged as
 * errors and all others as warnings. Write and WriteLine behave the same, and a null message is
 * logged as an empty one.
 */
using System.Diagnostics;
using ALVITIA.Logging;

namespace ALVITIA.PlatformAndroid
{
    internal class TraceListenerAndroid: TraceListener
    {
        public TraceListenerAndroid()
        {
        }

        public override void Write(string message)
        {
            message ??= string.Empty;
            if (message.Contains("property not found"))
            {
                Log.Error("Trace: {0}", message);
            }
            else
            {
                Log.Warning("Trace: {0}", message);
            }
        }

        public override void WriteLine(string message)
        {
            message ??= string.Empty;
            if (message.Contains("property not found"))
            {
                Log.Error("Trace: {0}", message);
            }
            else
            {
                Log.Warning("Trace: {0}", message);
            }
        }
    }
}
