using System.Threading.Tasks;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.PlatformAndroid;
using Xunit;

namespace ALVITIA.Tests.Android
{
    public class BarcodeScannerTests
    {
        [Fact]
        public void ScanningWithoutACameraIsLoggedAndTheViewStaysEmpty()
        {
            var logged = new TaskCompletionSource<string>();
            void handler(LogEntry entry)
            {
                if (entry.Message != null && entry.Message.StartsWith("Barcode scanner"))
                    logged.TrySetResult(entry.Message);
            }
            Log.AddHandler(handler);
            try
            {
                var renderer = new BarcodeScannerViewRenderer(new global::Android.Content.Context());
                renderer.SetElement(new BarcodeScannerView { IsScanning = true });

                Assert.NotNull(renderer.Control);
                Assert.True(logged.Task.Wait(5000));
                Assert.Equal("Barcode scanner: this device has no back camera.", logged.Task.Result);
            }
            finally
            {
                Log.RemoveHandler(handler);
            }
        }
    }
}
