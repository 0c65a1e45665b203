using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// While benchmarking is on (DK_Benchmark.IsEnabled), measures once a second how long a posted
    /// call waits for the main thread and writes waits over 100 ms to the benchmark log.
    /// </summary>
    public static class BenchmarkMainThread
    {
        private static bool _registered;

        public static void RegisterIfEnabled()
        {
            if (!DK_Benchmark.IsEnabled || _registered)
                return;
            _registered = true;
            Task.Run(async () =>
            {
                while (DK_Benchmark.IsEnabled)
                {
                    var watch = Stopwatch.StartNew();
                    var done = new TaskCompletionSource<bool>();
                    Device.BeginInvokeOnMainThread(() => done.TrySetResult(true));
                    await done.Task;
                    if (watch.ElapsedMilliseconds > 100)
                        ALVITIA.Logging.Log.Benchmark($"BenchmarkMainThread: main thread busy for {watch.ElapsedMilliseconds} ms");
                    await Task.Delay(1000);
                }
                _registered = false;
            });
        }
    }
}
