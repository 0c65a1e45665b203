using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Asks the user to hold an NFC tag to the device; the platform hands each detected tag's id
    /// to <see cref="HandleTagId"/>, and the page gives it (as upper-case hex) to the caller.
    /// </summary>
    public sealed class NfcScanPage : PageControl
    {
        private readonly Action<string> _on_scanned;

        public NfcScanPage(IWindowContext window_context, Action<string> on_scanned) : base(window_context, "#nfc scan")
        {
            _on_scanned = on_scanned;
            Content = new StackLayout
            {
                Padding = 20,
                Children =
                {
                    new TextControl(window_context) { Text = "#hold nfc tag to device".Translate(), LineBreakMode = LineBreakMode.WordWrap },
                },
            };
        }

        public void HandleTagId(byte[] tag_id)
        {
            if (tag_id == null || tag_id.Length == 0)
                return;
            _on_scanned?.Invoke(Convert.ToHexString(tag_id));
        }
    }
}
