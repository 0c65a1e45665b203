using System;
using System.Threading;
using ALVITIA.Skia;
using Xunit;

namespace ALVITIA.Tests.Ui
{
    public class SkiaAnimationTests
    {
        /// <summary>
        /// An animation whose step throws does not stop the others: they still run to their end.
        /// </summary>
        [Fact]
        public void AnAnimationThatThrowsLeavesTheOthersRunning()
        {
            var finished = new ManualResetEventSlim();
            new SkiaAnimation { Runtime = 100, ExecuteWhileRunning = args => throw new InvalidOperationException("step failed") };
            new SkiaAnimation { Runtime = 300, ExecuteWhenSuccess = finished.Set };

            Assert.True(finished.Wait(TimeSpan.FromSeconds(10)));
        }
    }
}
