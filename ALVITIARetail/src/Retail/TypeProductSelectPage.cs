/*
 * Puts a serial-number field above the base select page's message and list and drives
 * TypeProductSelectOptions from it. Typing runs the list search after a delay, while completing
 * the entry or scanning a barcode first tries to resolve the serial to a product and open it,
 * falling back to the search. Barcode events arrive on a worker thread and are moved to the main
 * thread before touching the field.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.Barcode;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions("product-appuser")]
    public sealed class TypeProductSelectPage : 
        SelectPage<TypeProductSelectOptions,ListTypeProductModel>, 
        IBarcodeEventHandler
    {
        private readonly SerialTextEditControl _entry_product_imei;

        public TypeProductSelectPage(IWindowContext window_context, TypeProductSelectOptions options) : 
            base(
                window_context, 
                options,
                false)
        {
            // Both handlers start their tasks without awaiting them; a text change runs the search
            // 400 ms later on the main thread.
            _entry_product_imei = new SerialTextEditControl(_window_context)
            {
                HasNfcButton = false,
                HasBarcodeButton = true,
                HasDialogBarcodeButton = false,
                HeightRequest = 36,
                Placeholder = "#serial number".Translate(),
                CompletedCommand = new Command<TextChangedEventArgs>(
                    e => Tasks.Forget(_handleCompletedAsync(e))),
                TextChangedCommand = new Command<TextChangedEventArgs>(
                    e => EventWithDelay.InvokeOnMainThread(400, () => Tasks.Forget(_handleTextChangedAsync(e))))
            };
            // The field is excluded from form validation.
            DeclarationScope.IsValidatable[_entry_product_imei] = Validatability.NotValidatable;
            
            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(AppStyle.PagePadding, AppStyle.PagePadding, AppStyle.PagePadding, 0),
                Spacing = AppStyle.PagePadding,
                Children =
                {
                    _entry_product_imei,
                    _text_message,
                    _listview
                }
            };

            Content = content;
        }

        /// <summary>
        /// The list search runs only when the completed serial did not resolve to a product.
        /// </summary>
        private async Task _handleCompletedAsync(TextChangedEventArgs e)
        {
            var serial = e.NewTextValue;

            if (await _tryHandleSerialReceivedAsync(serial))
            {
                return;
            }

            await search();
        }

        private async Task _handleTextChangedAsync(EventArgs e)
        {
            await search();
        }

        /// <summary>
        /// The base page's search reads its text from the serial field.
        /// </summary>
        protected override string? SearchBarText => _entry_product_imei.Text;

        /// <summary>
        /// Returns true only when a model was found and opened; an error message may be shown even
        /// then. Exceptions are logged and shown, and the result is false.
        /// </summary>
        private async Task<bool> _tryHandleSerialReceivedAsync(string serial)
        {
            try
            {
                var server = _options.GetShop().GetServer();

                var model = Wrapper.Get<ProductService>().GetByImeiOrFromStock(_options.GetServerId(), serial, out var error);
                if (!string.IsNullOrEmpty(error))
                {
                    Dialogs.OpenMessageBox(_window_context, error);
                }
                
                if (model != null)
                {
                    await _options.AssignToShopAndOpenAsync(model);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Dialogs.OpenMessageBox(_window_context, $"{"#error during delivery".Translate()}: \n \n{ex}");
            }

            return false;
        }

        BarcodeHandleResult IBarcodeEventHandler.TryHandleBarcodeOnWorkerThread(
            BluetoothDeviceDefinition device_definition,
            BluetoothDevice device,
            string code)
        {
            // Posting to the main thread returns immediately, so the barcode is always reported
            // handled, whether or not a product is found.
            MainThread.Of(_wrapper).BeginInvokeOnMainThread(async () =>
            {
                // A new code goes into the field, whose completed handler looks it up and falls
                // back to the list search; the code already in the field is looked up here.
                if (_entry_product_imei.Text != code.ToUpper())
                {
                    _entry_product_imei.Text = code;
                }
                else if (!await _tryHandleSerialReceivedAsync(code))
                {
                    await search();
                }
            });

            return BarcodeHandleResult.BarcodeHandled;
        }
    }
}
