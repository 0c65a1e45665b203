/*
 * Runs an action after a delay only if no newer request has arrived in the meantime. Each call
 * increments a shared generation counter, waits on a thread-pool task and then compares its own
 * generation with the latest one. Both methods share the counter, so a call to either one cancels
 * a pending call of the other. Faults are logged by an OnlyOnFaulted continuation.
 */
using ALVITIA.Logging;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>こまめなリロード抑止</summary>
    public static class EventWithDelay
    {
        private static int latestGeneration = 1;

        public static void InvokeInBackground(int milliseconds, Action action)
        {
            var currentGeneration = ++latestGeneration;

            Task.Run(async () =>
            {
                await Task.Delay(milliseconds);

                // For example, two calls with a 300 ms delay made 100 ms apart get generations 2
                // and 3. The first one wakes, sees 3 and returns, so only the second action runs.
                if (currentGeneration != latestGeneration)
                {
                    return;
                }

                Log.Debug("generation is the latest one: {0} != {1}", currentGeneration, latestGeneration);

                action.Invoke();
            }).ContinueWith((t) => {
                if (t.Exception != null) {
                    Log.Error("Exception in event with delay (delay={0}): {1}", milliseconds, t.Exception);
                }
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        public static void InvokeOnMainThread(int milliseconds, Action action)
        {

            var currentGeneration = ++latestGeneration;

            Task.Run(async () =>
            {
                await Task.Delay(milliseconds);

                if (currentGeneration != latestGeneration)
                {
                    return;
                }

                Log.Debug("generation is the latest one: {0} != {1}", currentGeneration, latestGeneration);

                // The task completes once the action has been queued, so the continuation logs
                // only failures that happen up to that point.
                Device.BeginInvokeOnMainThread(action);
            }).ContinueWith((t) => {
                if (t.Exception != null) {
                    Log.Error("Exception in event with delay (delay={0}): {1}", milliseconds, t.Exception);
                }
            }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
