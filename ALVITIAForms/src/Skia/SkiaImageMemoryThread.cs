/*
 * Starts one background loop per queue stack the first time a request is pushed. Each loop pops
 * only from its own stack and calls TryLoad, and waits 200 ms whenever the stack is empty. The
 * loops never exit.
 */
using System;
using System.Threading.Tasks;

namespace ALVITIA.Skia
{
    public static class SkiaImageMemoryThread
    {
        private static readonly object _lock = new object();
        private static bool is_running = false;

        public static void EnsureStarted()
        {
            // The flag is checked again inside the lock, so two first pushes at the same time
            // start only one set of loops.
            if (!is_running)
            {
                lock (_lock)
                {
                    if (!is_running)
                    {
                        is_running = true;
                        foreach (var index in SkiaImageMemoryQueue.GetRange())
                        {
                            // The foreach variable is new on each iteration, so every task gets
                            // its own stack index.
                            Task.Run(() => Loop(index)).Forget();
                        }
                    }
                }
            }
        }

        private static async void Loop(int index)
        {
            while (true)
            {
                var success = SkiaImageMemoryQueue.TryPop(index, out var request);
                if (success)
                {
                    try
                    {
                        request.TryLoad();
                    }
                    catch (Exception error)
                    {
                        // The error is logged and the loop goes on, so one failed load does not
                        // stop its stack from being drained.
                        Log.Fatal(error);
                    }
                }
                else
                {
                    await Task.Delay(200);
                }
            }
        }
    }
}
