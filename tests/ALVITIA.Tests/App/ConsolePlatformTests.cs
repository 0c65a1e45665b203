using System;
using System.IO;
using System.Threading.Tasks;
using ALVITIA.PlatformConsole;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.App
{
    public class ConsolePlatformTests
    {
        public ConsolePlatformTests()
        {
            FormsTestPlatform.Init();
        }

        [Fact]
        public async Task BeginInvokeOnMainThreadRunsOnTheLoop()
        {
            var ran = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(() => ran.SetResult(Device.IsInvokeRequired));

            Assert.True(Device.IsInvokeRequired);
            Assert.False(await ran.Task);
        }

        [Fact]
        public async Task AttachedApplicationLaysOutItsPage()
        {
            var label = new Label { Text = "Hello" };
            await Device.InvokeOnMainThreadAsync(() =>
            {
                var application = new Application { MainPage = new ContentPage { Content = new StackLayout { Children = { label } } } };
                ConsoleForms.Attach(application);
            });

            Assert.Equal(1280, label.Width);
            Assert.True(label.Height > 0);
        }

        [Fact]
        public async Task AnimationJumpsToItsEnd()
        {
            var label = new Label { Text = "Hello" };

            await Device.InvokeOnMainThreadAsync(() => label.FadeTo(0, 60000));

            Assert.Equal(0, label.Opacity);
        }
    }
}
