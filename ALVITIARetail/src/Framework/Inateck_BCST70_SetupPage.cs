/*
 * Shows the scanner's localized setup instructions in a web view and, while visible, acts as a
 * Bluetooth event handler that keeps discovery running. On each appearance it boosts Bluetooth
 * processing, asks to enable the hardware if needed, and arms a one-shot flag that the Bluetooth
 * service consumes through ShouldResetFailureCounters.
 */
using System.Collections.Immutable;
using Xamarin.Forms;
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    public sealed class Inateck_BCST70_SetupPage : BasePageControl, IBluetoothEventHandler
    {
        /// <summary>
        /// Looked up through the wrapper on each access rather than cached.
        /// </summary>
        private Inateck_BCST70 _device_definition => _wrapper.Get<Inateck_BCST70>();

        /// <summary>
        /// Set on each appearance and cleared on the first read, so failure counters reset at most
        /// once per appearance.
        /// </summary>
        private bool _should_reset_failure_counters;



        public Inateck_BCST70_SetupPage(IWindowContext window_context) : base(window_context, window_context.Wrapper.Get<Inateck_BCST70>().Title)
        {
            HasHelpIcon = false;
            HasTimeIcon = false;

            var grid_main = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = 10
            };

            grid_main.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            grid_main.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });
            // The second row is fixed at 100 units and gets no child here, leaving empty space
            // below the web view.
            grid_main.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(100, GridUnitType.Absolute)
            });



            var html_path = _device_definition.HtmlSetup.GetFullPath(_wrapper);
            // A missing file is not an error: the page shows a prompt to synchronize plus the file
            // name so the gap is visible on screen.
            var html_raw = !System.IO.File.Exists(html_path) ? "Please synchronize now. <br><br><br>File is missing: " + System.IO.Path.GetFileName(html_path) : System.IO.File.ReadAllText(html_path) ?? string.Empty;
            // The build server host depends only on whether the short app name contains the given
            // substring.
            var hostname_buildserver = global::Platform.ApplicationDetails.AppNameShort.Contains("tallerel") ? "app.buildserver-a.example" : "app.buildserver-b.example";

            // Replace substitutes every occurrence of the placeholder token, case-sensitively, in
            // both the loaded HTML and the fallback text.
            html_raw = html_raw.Replace("HOSTNAME_BUILDSERVER", hostname_buildserver);

            var webView = new WebView
            {
                Source = new HtmlWebViewSource { Html = html_raw }
            };
            Grid.SetRow(webView, 0);
            Grid.SetColumn(webView, 0);
            grid_main.Children.Add(webView);



            Content = grid_main;

            Appearing.Add(0, () =>
            {
                // Processing is intensified for 20 seconds before the user is asked to enable the
                // hardware.
                _wrapper.Get<BluetoothService>().IntensifyProcessing(System.TimeSpan.FromSeconds(20));
                _wrapper.Get<BluetoothService>().AskUserToEnableHardwareIfNeeded(_window_context);
            });
            Appeared.Add(0, () =>
            {
                _should_reset_failure_counters = true;
            });
        }

        public override ImmutableArray<IBluetoothEventHandler> GetBluetoothHandlers()
        {
            // The page registers itself as its only Bluetooth handler.
            return new IBluetoothEventHandler[] { this }.ToImmutableArray();
        }



        #region IBluetoothEventHandler Members

        BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothDiscoveryStateChanged()
        {
            return BluetoothHandleResult.Ok_Continue;
        }
        BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothHardwareStateChanged()
        {
            return BluetoothHandleResult.Ok_Continue;
        }
        BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothDeviceListChanged()
        {
            return BluetoothHandleResult.Ok_Continue;
        }
        BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothDeviceStateChanged()
        {
            return BluetoothHandleResult.Ok_Continue;
        }
        /// <summary>
        /// Discovery is requested for as long as this page is a registered handler.
        /// </summary>
        bool IBluetoothEventHandler.ShouldDoBluetoothDiscovery()
        {
            return true;
        }
        bool IBluetoothEventHandler.ShouldResetFailureCounters()
        {
            // Read-and-clear: returns true once after an appearance and false on later calls until
            // the page appears again.
            var res = _should_reset_failure_counters;

            _should_reset_failure_counters = false;

            return res;
        }

        #endregion
    }
}
