/*
 * Shows the drill-down list of TypePostoolSelectOptions below a serial entry field instead of the
 * built-in search bar. Typing reruns the search after a 400 ms delay. Completing the entry first
 * tries to resolve the text as a serial and open that postool, and falls back to searching.
 * Barcode scans take the same resolution path on the main thread.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

using ALVITIA;
using ALVITIA.AppFramework;
using ALVITIA.Barcode;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Standard.Network;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions(new[] { "postool-appuser" })]
    public sealed class TypePostoolSelectPage : SelectPage<TypePostoolSelectOptions, ListTypePostoolModel>, IBarcodeEventHandler
    {

        private readonly SerialTextEditControl _entry_postool_serial;


        public TypePostoolSelectPage(IWindowContext window_context, TypePostoolSelectOptions options) :
                base(window_context, options, show_search_bar: false)
        {
            // Text changes are debounced by 400 ms on the main thread before searching, while
            // completion acts at once; both tasks are started without being awaited.
            _entry_postool_serial = new SerialTextEditControl(_window_context) { HasNfcButton = false, HasBarcodeButton = true, HasDialogBarcodeButton = false, HeightRequest = 36, Placeholder = "#serial number".Translate(),
                CompletedCommand = new Command<TextChangedEventArgs>(e => Tasks.Forget(_handleCompletedAsync(e))),
                TextChangedCommand = new Command<TextChangedEventArgs>(e => EventWithDelay.InvokeOnMainThread(400, () => Tasks.Forget(_handleTextChangedAsync(e)))),
            };

            StackLayout content_layout;
            

            // The serial field is excluded from validation.
            DeclarationScope.IsValidatable[_entry_postool_serial] = Validatability.No;

            content_layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness((double)AppStyle.PagePadding, (double)AppStyle.PagePadding, (double)AppStyle.PagePadding, 0.0),
                Spacing = (double)AppStyle.PagePadding,
                Children = {_entry_postool_serial, _text_message, _listview},
        };
            this.Content = content_layout;
        }

        
        // A serial that resolves to a postool opens it and skips the search.
        private async Task _handleCompletedAsync(TextChangedEventArgs e)
        {
            var serial = e.NewTextValue;
            if(await _tryHandleSerialReceivedAsync(serial))
            {
                return;
            }

            await search();
        }


        private async Task _handleTextChangedAsync(EventArgs e)
        {
            await search();
        }

        // Search reads the serial field because the page hides its search bar.
        protected override string SearchBarText
        {
            get => _entry_postool_serial.Text;
        }

        // Returns true only when a model was found and handed on. An error message is shown even
        // when a model is also returned. Exceptions are logged and shown, and the result is false.
        private async Task<bool> _tryHandleSerialReceivedAsync(string serial)
        {
            try
            {
                var server = _options.GetShop().GetServer();
                var serial_nr_model = Wrapper.Get<PostoolService>().GetBySerialOrFromStock(server.ServerId, serial, out string error_message);
                if (!string.IsNullOrEmpty(error_message))
                {
                    Dialogs.OpenMessageBox(_window_context, error_message);
                }

                if (serial_nr_model != default)
                {
                    await _options.AssignToShopAndOpenAsync(serial_nr_model);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                Dialogs.OpenMessageBox(_window_context, $"{"#error during delivery".Translate()}: \n \n{e}");
            }

            return false;
        }


        // Called on a worker thread. Resolution is posted to the main thread and not awaited, so
        // SetStopWatch is returned before the scan is handled.
        BarcodeHandleResult IBarcodeEventHandler.TryHandleBarcodeOnWorkerThread(BluetoothDeviceDefinition device_definition, BluetoothDevice device, string code)
        {
            MainThread.Of(_wrapper).BeginInvokeOnMainThread(async () =>
            {
                await _tryHandleSerialReceivedAsync(code);
            });
            return BarcodeHandleResult.SetStopWatch;
        }

        
    }
}
