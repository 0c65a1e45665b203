/*
 * Receives the Play Store install referrer broadcast and removes the "(not set)" placeholder, in
 * both plain and URL-encoded form. It stores the result in FormsApplication.Parameters and in
 * referrer.txt in the app's files directory.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using ALVITIA.Framework;

namespace ALVITIA.PlatformAndroid
{
    [BroadcastReceiver(Exported = true, Name = "syvonex.ReferrerReceiver")]
    [IntentFilter(new[] { "com.android.vending.INSTALL_REFERRER" })]
    public sealed class ReferrerReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // A missing extra becomes an empty string, so the replace and the write still run.
            var referrer = intent.GetStringExtra("referrer") ?? string.Empty;
            referrer = referrer.Replace("(not%20set)", "").Replace("(not set)", "");
            FormsApplication.Parameters["referrer"] = referrer;
            try
            {
                // If the write fails, the error is only printed, and the in-memory parameter stays
                // set.
                File.WriteAllText(Path.Combine(context.FilesDir.AbsolutePath, "referrer.txt"), referrer);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
