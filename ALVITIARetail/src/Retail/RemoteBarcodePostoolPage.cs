/*
 * Scans a barcode as soon as the page appears or when the scan button is pressed, then asks each
 * known server in turn for a postool whose serial number matches the scanned text. The first match
 * opens that postool's picture page in remote view mode and ends the search. Barcodes that pass
 * the EAN-13 check are rejected with a message before any server is asked. If no server yields a
 * match, a confirm dialog reports it and exits the app whatever the answer, and the back button
 * also exits the app instead of navigating back.
 */
using ALVITIA.Barcode;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Localization;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Standard;
using System;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Barcode entry page, we search all servers for a postool with the scanned serial number and open
    /// the corresponding postool if found.
    /// </summary>
    public class RemoteBarcodePostoolPage : PageControl
    {
        public RemoteBarcodePostoolPage(IWindowContext window_context) :
            base(window_context, "#scan barcode".Translate())
        {
            HasTimeIcon = false;
            HasHelpIcon = false;
            HasMenuIcon = false;

            var layout = new Xamarin.Forms.StackLayout
            {
                Padding = new Xamarin.Forms.Thickness(10),

                Children =
                {
                    new TextControl(_window_context)
                    {
                        // The empty text controls expand to take the spare height, which pushes
                        // the two buttons apart vertically.
                        VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                    },
                    new TextButton(_window_context)
                    {
                        Text = "#scan barcode".Translate(),
                        HorizontalOptions = Xamarin.Forms.LayoutOptions.Fill,
                        VerticalOptions = Xamarin.Forms.LayoutOptions.Fill,
                        ClickedCommand = new Xamarin.Forms.Command(() =>
                        {
                            _handleScanBarcode();
                        }),
                    },

                    new TextControl(_window_context)
                    {
                        VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                    },
                    new TextButton(_window_context)
                    {
                        Text = "#back".Translate(),
                        HorizontalOptions = Xamarin.Forms.LayoutOptions.Fill,
                        VerticalOptions = Xamarin.Forms.LayoutOptions.Fill,
                        ClickedCommand = new Xamarin.Forms.Command(() =>
                        {
                            global::Platform.Exit();
                        }),
                    },
                }
            };

            Content = layout;
        }

        protected override void WhenAppeared()
        {
            // Opens the scanner straight away so no button press is needed on first display; the
            // scan button reopens it after a dismissed or failed scan.
            _handleScanBarcode();

            base.WhenAppeared();
        }

        private void _handleScanBarcode()
        {
            // Everything after a scan happens inside this callback, and the outer catch shows and
            // logs any failure that escapes the per-server handling.
            BarcodeScannerDialog.OpenScanner(_window_context, (result) =>
            {
                try
                {
                    // A missing text becomes an empty string, so the EAN check and the server
                    // lookups receive a non-null serial.
                    var barText = result?.Text ?? string.Empty;

                    Log.Information($"Barcode: {result.BarcodeFormat} - {result.Text}");

                    /// we want to show an error message, since the scanned barcode is ean and not serial number
                    if (EAN_13.IsValid(barText))
                    {
                        // Returning here means no server is queried for an EAN code.
                        Dialogs.OpenMessageBox(_window_context, "#the scanned barcode is ean please scan serial number.");
                        return;
                    }

                    // Servers are tried in the order GetAll returns them, and the first one
                    // holding the serial wins even if later servers hold it too.
                    foreach (var srv in _wrapper.Get<ServerService>().GetAll())
                    {
                        // A failure on one server is logged and shown, then the loop goes on to
                        // the next server instead of ending the search.
                        try
                        {
                            var postoolModel = Wrapper.Get<PostoolService>().GetBySerial(srv.ServerId, barText, false);
                            if (postoolModel != null)
                            {
                                Log.Information($"Barcode Scan: found postool: {barText}");
                                _window_context.GetNavigation().NavigateTo(new RemotePostoolPicturePage(
                                    _window_context,
                                    EditPageMode.RemoteView,
                                    postoolModel));
                                // Returning here skips the not-found dialog below.
                                return;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Log.Error(ex);
                            Dialogs.OpenMessageBox(_window_context, ex);
                        }
                    }

                    // The placeholder is swapped with a plain Replace, so the scanned text goes
                    // into the translated message unchanged; the result handler exits the app for
                    // any answer.
                    var dialogParameters = new ConfirmDialogParameters(_window_context)
                                        {
                                            Title = "Barcode",
                                            Message = "#barcode {0} could not be resolved".Translate()
                                                                                          .Replace("{0}", barText),
                                            HandleResult = (res) =>
                                            {
                                                global::Platform.Exit();
                                            },
                                        };

                    Dialogs.OpenConfirmDialog(dialogParameters);
                }
                catch (Exception ex)
                {
                    // The translated text is followed by the full exception text, so the user sees
                    // the technical details as well.
                    Dialogs.OpenMessageBox(
                        _window_context,
                        "#barcode scanning failed try again later".Translate() + "\n\n" + ex.ToString());

                    Log.Error(ex);
                }
            });
        }
    }
}
