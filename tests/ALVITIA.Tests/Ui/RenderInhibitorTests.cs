using System;
using System.Collections.Concurrent;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Ui
{
    public class RenderInhibitorTests
    {
        /// <summary>
        /// An id queued again with a new action after the loop took its snapshot, but before the
        /// main thread ran the batch: the batch runs the new action, not the one in the snapshot.
        /// </summary>
        [Fact]
        public void ActionQueuedAgainAfterTheSnapshotRunsInsteadOfTheOldOne()
        {
            FormsTestPlatform.Init();
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<Settings>();
            var begin = MainThread.PlatformBeginInvokeOnMainThread;
            var batches = new BlockingCollection<Action>();
            // The loop's batch for this wrapper is held back here instead of reaching the main thread.
            MainThread.PlatformBeginInvokeOnMainThread = (w, a) => { if (w == wrapper) batches.Add(a); else begin(w, a); };
            try
            {
                var ran = "";
                RenderInhibitor.Queue(wrapper, "height", () => ran += "old");
                Assert.True(batches.TryTake(out var batch, TimeSpan.FromSeconds(10)));
                RenderInhibitor.Queue(wrapper, "height", () => ran += "new");
                batch();

                Assert.Equal("new", ran);
                Assert.False(RenderInhibitor.HasActions());
            }
            finally
            {
                MainThread.PlatformBeginInvokeOnMainThread = begin;
                wrapper.Shutdown();
            }
        }
    }
}
