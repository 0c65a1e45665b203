using System;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Barcode;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Reads a barcode and hands it to a callback. Where no camera scanner is at hand the code is
    /// typed in (or sent by a hand scanner acting as a keyboard) and confirmed. Its symbology is
    /// taken from the text: a valid EAN-13 or an 8-digit code is an EAN, anything else CODE_128.
    /// A scan may be limited to some symbologies; a continuous scan stays open for the next code.
    /// </summary>
    public sealed class BarcodeScannerDialog : DialogControl
    {
        private readonly Action<Result> _on_scanned;
        private readonly bool _continuous;
        private readonly BarcodeFormat[] _formats;
        private readonly TextEditControl _entry;
        private readonly TextButton _button_accept;

        public BarcodeScannerDialog(IWindowContext window_context, Action<Result> on_scanned, bool continuous, BarcodeFormat[] formats)
            : base(window_context, "#scan barcode")
        {
            _on_scanned = on_scanned ?? throw new ArgumentNullException(nameof(on_scanned));
            _continuous = continuous;
            _formats = formats ?? Array.Empty<BarcodeFormat>();

            _entry = new TextEditControl(window_context)
            {
                Placeholder = "#barcode",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CompletedCommand = new Command(() => Tasks.Forget(AcceptAsync())),
            };
            _button_accept = new TextButton(window_context)
            {
                Text = "#ok".Translate(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ClickedCommand = new Command(() => Tasks.Forget(AcceptAsync())),
            };
            Content = new StackLayout
            {
                Padding = new Thickness(10),
                Spacing = 10,
                Children = { _entry, _button_accept },
            };
        }

        public static void OpenScanner(IWindowContext window_context, Action<Result> on_scanned, bool continuous = false, params BarcodeFormat[] formats)
        {
            new BarcodeScannerDialog(window_context, on_scanned, continuous, formats).OpenDialog();
        }

        public static BarcodeFormat DetectFormat(string code)
        {
            if (EAN_13.IsValid(code))
            {
                return BarcodeFormat.EAN_13;
            }
            return (code.Length == 8 && code.All(char.IsDigit)) ? BarcodeFormat.EAN_8 : BarcodeFormat.CODE_128;
        }

        /// <summary>
        /// Sends the entered code; a code of a symbology the scan does not accept is refused with a
        /// message. Closes the dialog unless the scan is continuous.
        /// </summary>
        public async Task AcceptAsync()
        {
            var code = (_entry.Text ?? string.Empty).Trim();
            if (code.Length == 0)
            {
                return;
            }
            var format = DetectFormat(code);
            if (_formats.Length > 0 && !_formats.Contains(format))
            {
                Dialogs.OpenMessageBox(_window_context, "#barcode format not accepted".Translate() + ": " + format);
                return;
            }
            _entry.Text = string.Empty;
            if (!_continuous)
            {
                await CloseDialogAsync();
            }
            _on_scanned(new Result(code, format));
        }
    }
}
