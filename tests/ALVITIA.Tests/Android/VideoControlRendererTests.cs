using System;
using System.Threading;
using ALVITIA.Forms;
using ALVITIA.PlatformAndroid;
using Xunit;

namespace ALVITIA.Tests.Android
{
    [Collection(nameof(AndroidHostFixture))]
    public class VideoControlRendererTests
    {
        private readonly AndroidHostFixture _android;

        public VideoControlRendererTests(AndroidHostFixture android) => _android = android;

        /// <summary>
        /// A renderer handed a second video keeps reporting that video's status: playing once it
        /// plays.
        /// </summary>
        [Fact]
        public void TheStatusOfTheNextVideoFollowsItsPlayer()
        {
            var first = new VideoControl { Source = "first.mp4", AutoPlay = false };
            var next = new VideoControl { Source = "next.mp4", AutoPlay = false };
            var renderer = new VideoControlRenderer_Android(_android.Activity);
            _android.Host.RunOnMainSync(() =>
            {
                renderer.SetElement(first);
                renderer.SetElement(next);
            });
            SpinWait.SpinUntil(() => next.Status == VideoStatus.Paused, TimeSpan.FromSeconds(2));

            _android.Host.RunOnMainSync(next.Play);

            Assert.True(SpinWait.SpinUntil(() => next.Status == VideoStatus.Playing, TimeSpan.FromSeconds(10)), $"status {next.Status}");
            _android.Host.RunOnMainSync(() => renderer.SetElement(null));
        }
    }
}
