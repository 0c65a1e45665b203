using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Nfc;
using ALVITIA.Forms;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// NFC on Android: while an activity is in front, tags are dispatched to it (foreground dispatch);
    /// a tag the activity receives as a new intent becomes an <see cref="NfcFormsTag"/>, raised and handed
    /// to the NFC scan page shown (NfcScanPage, ProductNfcScanPage).
    /// </summary>
    public class AndroidNfcService : BaseService
    {
        private const string TechNdef = "android.nfc.tech.Ndef";

        /// <summary>
        /// Raised for each tag read.
        /// </summary>
        public event Action<NfcFormsTag> TagDetected;

        public NfcFormsTag LastTag { get; private set; }

        public void HandleResume(Activity activity)
        {
            var adapter = NfcAdapter.GetDefaultAdapter(activity);
            if (adapter == null || !adapter.IsEnabled)
                return;

            // The tag comes back to this same activity instance as a new intent.
            var intent = new Intent(activity, activity.GetType()).AddFlags(ActivityFlags.SingleTop);
            var pending = PendingIntent.GetActivity(activity, 0, intent, 0);
            adapter.EnableForegroundDispatch(activity, pending, null, null);
        }

        public void HandlePause(Activity activity)
        {
            NfcAdapter.GetDefaultAdapter(activity)?.DisableForegroundDispatch(activity);
        }

        public void HandleNewIntent(Activity activity, Intent intent)
        {
            if (intent?.Action != NfcAdapter.ActionNdefDiscovered
                && intent?.Action != NfcAdapter.ActionTagDiscovered
                && intent?.Action != NfcAdapter.ActionTechDiscovered)
                return;

            if (!(intent.GetParcelableExtra(NfcAdapter.ExtraTag) is Tag tag))
                return;

            var tech_list = tag.GetTechList().ToList();
            var nfc_tag = new NfcFormsTag
            {
                Id = tag.GetId(),
                TechList = tech_list,
                IsNdefSupported = tech_list.Contains(TechNdef),
            };
            Log.Information("NFC tag: " + BitConverter.ToString(nfc_tag.Id ?? Array.Empty<byte>()));

            LastTag = nfc_tag;
            TagDetected?.Invoke(nfc_tag);

            // The page shown that waits for a tag takes it.
            switch (((activity as Xamarin.Forms.Platform.Android.FormsAppCompatActivity)?.FormsApplication?.MainPage as RootPageControl)?.GetCurrentPage())
            {
                case ALVITIA.Framework.NfcScanPage nfc_scan_page:
                    nfc_scan_page.HandleTagId(nfc_tag.Id);
                    break;
                case ALVITIA.Retail.ProductNfcScanPage product_nfc_scan_page:
                    product_nfc_scan_page.HandleCodeAsync(Convert.ToHexString(nfc_tag.Id)).Forget();
                    break;
            }
        }
    }
}
