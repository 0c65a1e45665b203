/*
 * Builds a setup page that shows each supported hardware barcode scanner as a tappable product
 * image with its title, in a scrolling grid under an intro text. Tapping an image requests
 * Bluetooth permission; if it is granted, the app navigates to that scanner's own setup page. The
 * page also serves as its own Bluetooth event handler: it passes on every event, always asks for
 * discovery, and each time it appears it arms a one-shot request to reset failure counters. Any
 * error during construction is logged and shown in a message box.
 */
using System;
using System.Collections.Immutable;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class HardwareBarcodeScannerSetupPage : ALVITIA.Forms.PageControl, ALVITIA.Forms.IPermissionsDisable, ALVITIA.Forms.IBluetoothEventHandler
    {
        /// <summary>
        /// Set true in the Appeared handler and cleared by ShouldResetFailureCounters, so the reset
        /// is reported once per appearance.
        /// </summary>
        private bool _should_reset_failure_counters;

        public HardwareBarcodeScannerSetupPage(ALVITIA.Forms.IWindowContext window_context)
            : base(window_context, Appn.String("barcode scanner setup"))
        {
            try {
                HasHelpIcon = false;
                HasTimeIcon = false;

                var content = new Xamarin.Forms.Grid {
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                    Margin = 10.0,
                };

                var scanners = HardwareBarcodeScanners.GetSupportedHardwareScanners(_wrapper).ToImmutableArray();
                var scanner_count = scanners.Length;
                // Two columns for up to two scanners, otherwise three. For example, 5 scanners
                // give 3 columns and ceil(5/3) = 2 rows. With 0 scanners, Math.Max still yields
                // one row.
                var column_count = scanner_count <= 2 ? 2 : 3;
                var row_count = Math.Max(1, (int) Math.Ceiling((double) scanner_count / (double) column_count));

                // Each scanner column is 4 stars wide, with a 1-star spacer before every column
                // except the first. Three columns therefore give 5 grid columns (4, 1, 4, 1, 4),
                // and scanner column j sits at grid column j * 2.
                for (var i = 0; i < column_count; ++i) {
                    if (i != 0) {
                        content.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition() {
                            Width = new Xamarin.Forms.GridLength(1.0, Xamarin.Forms.GridUnitType.Star),
                        });
                    }

                    content.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition() {
                        Width = new Xamarin.Forms.GridLength(4.0, Xamarin.Forms.GridUnitType.Star),
                    });
                }

                // The first Auto row holds the intro text.
                content.RowDefinitions.Add(new Xamarin.Forms.RowDefinition() {
                    Height = new Xamarin.Forms.GridLength(1.0, Xamarin.Forms.GridUnitType.Auto),
                });

                // Each scanner row takes two grid rows, the image and then its label, which is why
                // current_row later advances by 2.
                for (var i = 0; i < row_count; ++i) {
                    // image
                    content.RowDefinitions.Add(new Xamarin.Forms.RowDefinition() {
                        Height = new Xamarin.Forms.GridLength(1.0, Xamarin.Forms.GridUnitType.Auto),
                    });

                    // label
                    content.RowDefinitions.Add(new Xamarin.Forms.RowDefinition() {
                        Height = new Xamarin.Forms.GridLength(1.0, Xamarin.Forms.GridUnitType.Auto),
                    });
                }

                content.RowDefinitions.Add(new Xamarin.Forms.RowDefinition() {
                    Height = new Xamarin.Forms.GridLength(1.0, Xamarin.Forms.GridUnitType.Auto),
                });

                content.RowDefinitions.Add(new Xamarin.Forms.RowDefinition() {
                    Height = new Xamarin.Forms.GridLength(1.0, Xamarin.Forms.GridUnitType.Auto),
                });

                // The intro must span every grid column including the spacers, so the counts are
                // read back from the grid rather than taken from column_count.
                var column_count2 = content.ColumnDefinitions.Count;
                var row_count2 = content.RowDefinitions.Count;

                var current_row = 0;
                {
                    var instructions = new ALVITIA.Forms.TextControl(window_context) {
                        Text = Appn.String("barcode scanner setup intro text"),
                        LineBreakMode = Xamarin.Forms.LineBreakMode.WordWrap,
                        FontSize = 16.0,
                    };

                    Xamarin.Forms.Grid.SetColumnSpan(instructions, column_count2);
                    Xamarin.Forms.Grid.SetColumn(instructions, 0);
                    Xamarin.Forms.Grid.SetRow(instructions, current_row);
                    content.Children.Add(instructions);
                }
                ++current_row;

                // The grid is filled row by row with scanner_index = i * column_count + j. With 5
                // scanners in 3 columns, index 5 on the second row is past the end and is skipped,
                // which leaves that cell empty.
                for (var i = 0; i < row_count; ++i) {
                    for (var j = 0; j < column_count; ++j) {
                        var scanner_index = i * column_count + j;

                        if (scanner_index >= scanners.Length) {
                            continue;
                        }

                        var scanner = scanners[scanner_index];
                        var column = j * 2;
                        // row is the image row, and the label goes in row + 1.
                        var row = current_row;

                        {
                            var image = new ALVITIA.Forms.CachedImageControl(window_context) {
                                Aspect = Xamarin.Forms.Aspect.AspectFit,
                                DownsampleToViewSize = true,
                                RetryCount = 0,
                                RetryDelay = 250,
                                BitmapOptimizations = false,
                                ErrorPlaceholderResource = AssetsSyvonex.IMAGE_MISSING,
                                LoadingPlaceholderResource = AssetsSyvonex.IMAGE_MISSING,

                                Resource = scanner.ProductImage,

                                GestureRecognizers = {
                                    new Xamarin.Forms.TapGestureRecognizer() {
                                        // scanner is declared inside the loop body, so each
                                        // image's command captures its own scanner.
                                        Command = new Xamarin.Forms.Command(() => {
                                            _openScannerSetup(scanner);
                                        }),
                                    },
                                },
                            };

                            if (global::Platform.Is(OperatingSystem.iOS)) {
                                // fixes a weird rendering issue on ios: smaller pictures are not scaled at all
                                image.HeightRequest = 120.0;
                            }

                            Xamarin.Forms.Grid.SetColumn(image, column);
                            Xamarin.Forms.Grid.SetRow(image, row);
                            content.Children.Add(image);
                        }

                        {
                            var label = new ALVITIA.Forms.TextControl(window_context) {
                                Text = scanner.Title,
                                TextColorNormal = Xamarin.Forms.Color.FromHex("#000000"),
                                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                                FontSize = (double) (AppStyle.DefaultFontSize + 2.0f),
                                Margin = new Xamarin.Forms.Thickness(0, 10),
                                HeightRequest = 28.0,
                            };

                            Xamarin.Forms.Grid.SetColumn(label, column);
                            Xamarin.Forms.Grid.SetRow(label, row + 1);
                            content.Children.Add(label);
                        }
                    }

                    // two rows for each row of the grid
                    current_row += 2;
                }

                // The ScrollView lets the grid grow taller than the screen when there are many
                // scanners.
                Content = new Xamarin.Forms.ScrollView() {
                    Content = content,
                };

                this.BackgroundColor = Xamarin.Forms.Color.White;

                // When the page is appearing, Bluetooth processing is intensified for 20 seconds
                // and the user is asked to enable the hardware if needed.
                Appearing.Add(0, () => {
                    _wrapper.Get<BluetoothService>().IntensifyProcessing(TimeSpan.FromSeconds(20));
                    _wrapper.Get<BluetoothService>().AskUserToEnableHardwareIfNeeded(_window_context);
                });

                Disappearing.Add(0, () => {
                });

                // Arming the flag here makes the next ShouldResetFailureCounters call after each
                // appearance return true.
                Appeared.Add(0, () => {
                    _should_reset_failure_counters = true;
                });
            }
            catch (Exception e) {
                // A failure partway through leaves the page with only the parts set before the
                // exception.
                Log.Error(e);
                Dialogs.OpenMessageBox(_window_context, e);
            }
        }

        /// <summary>
        /// The permission result arrives in a callback. On any status other than Granted, the user
        /// gets an explanation and nothing else happens. Otherwise navigation is given a factory
        /// that calls the scanner's CreateSetupPage, rather than an already built page.
        /// </summary>
        private void _openScannerSetup(IHardwareBarcodeScanner scanner)
        {
            Permissions.RequestThreaded<Permissions.Bluetooth>(_wrapper, permission_status => {
                if (permission_status != PermissionStatus.Granted) {
                    Dialogs.OpenMessageBox(_window_context, Appn.String("barcode scanner setup permission explain text"));
                    return;
                }
                _window_context.GetNavigation().NavigateTo(() => scanner.CreateSetupPage(_window_context));
            });
        }

        public override System.Collections.Immutable.ImmutableArray<IBluetoothEventHandler> GetBluetoothHandlers()
        {
            // The page lists only itself, so its explicit interface implementations below are the
            // handlers used.
            return new IBluetoothEventHandler[] { this }.ToImmutableArray();
        }

        BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothDiscoveryStateChanged()
        {
            // None of the four event callbacks does any work here. Each one returns Pass.
            return BluetoothHandleResult.Pass;
        }

        BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothHardwareStateChanged()
        {
            return BluetoothHandleResult.Pass;
        }

        BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothDeviceListChanged()
        {
            return BluetoothHandleResult.Pass;
        }

        BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothDeviceStateChanged()
        {
            return BluetoothHandleResult.Pass;
        }

        bool IBluetoothEventHandler.ShouldDoBluetoothDiscovery()
        {
            // Discovery is requested unconditionally while this handler is active.
            return true;
        }

        bool IBluetoothEventHandler.ShouldResetFailureCounters()
        {
            // Read-and-clear: this returns true at most once per Appeared event, then false until
            // the page appears again.
            var r = _should_reset_failure_counters;
            _should_reset_failure_counters = false;
            return r;
        }
    }
}
