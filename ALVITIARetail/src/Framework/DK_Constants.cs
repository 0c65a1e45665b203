/*
 * Gives the app's long written-out name by translating a key built from the short app name; a
 * result still containing "full" counts as untranslated and yields the long title.
 */
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    public static class DK_Constants
    {
        public static string AppNameWrittenOut
        {
            get
            {
                var app_written_out = $"#{Platform.ApplicationDetails.AppNameShort}-full".Translate();
                if (app_written_out.Contains("full"))
                {
                    return Platform.ApplicationDetails.AppTitleLong;
                }

                return app_written_out;
            }
        }
    }
}
