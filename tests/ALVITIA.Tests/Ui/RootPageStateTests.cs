using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Ui
{
    /// <summary>
    /// A window's saved state (SerializedStateService): its history and current page.
    /// </summary>
    public class RootPageStateTests
    {
        private sealed class Window : IRootPageNativeContext
        {
            private readonly Wrapper _wrapper;
            public Window(Wrapper wrapper) => _wrapper = wrapper;
            public Wrapper GetWrapper() => _wrapper;
            public Rectangle GetWindowBounds() => new Rectangle(0, 0, 800, 600);
            public void LockScreenOrientation(DeviceOrientation value) { }
            public void UnlockScreenOrientation() { }
        }

        public sealed class FirstPage : PageControl { public FirstPage(IWindowContext window_context) : base(window_context, "First") { } }
        public sealed class SecondPage : PageControl { public SecondPage(IWindowContext window_context) : base(window_context, "Second") { } }
        public sealed class ThirdPage : PageControl { public ThirdPage(IWindowContext window_context) : base(window_context, "Third") { } }

        private static async Task<(Wrapper, RootPageControl)> _windowAsync(Wrapper wrapper = null)
        {
            FormsTestPlatform.Init();
            if (wrapper == null)
            {
                wrapper = new Wrapper();
                wrapper.ExcludeServiceScope("Platform", "Android");
                wrapper.Services.AddFromAssembly<StandardDialogService>();
                wrapper.Services.AddFromAssembly<NoBluetoothService>();
            }
            return (wrapper, await Device.InvokeOnMainThreadAsync(() => new RootPageControl(new NullRootPageContext(), new Window(wrapper))));
        }

        [Fact]
        public async Task AWindowWithoutAPageCanBeSaved()
        {
            var (wrapper, root) = await _windowAsync();
            Assert.NotNull(await Device.InvokeOnMainThreadAsync(() => wrapper.Get<SerializedStateService>().IndependentSerialization(root)));
        }

        [Fact]
        public async Task ASavedHistoryComesBackInItsOrderBehindTheCurrentPage()
        {
            var (wrapper, root) = await _windowAsync();
            var navigation = ((IWindowContext)root).GetNavigation();
            await Device.InvokeOnMainThreadAsync(() => navigation.NavigateToAsync(new FirstPage(root)));
            await Device.InvokeOnMainThreadAsync(() => navigation.NavigateToAsync(new SecondPage(root)));
            await Device.InvokeOnMainThreadAsync(() => navigation.NavigateToAsync(new ThirdPage(root)));
            var json = await Device.InvokeOnMainThreadAsync(() => wrapper.Get<SerializedStateService>().IndependentSerialization(root));

            var (_, restored) = await _windowAsync(wrapper);
            await wrapper.Get<SerializedStateService>().IndependentDeserializationAsync(restored, json);

            Assert.Equal(new[] { typeof(FirstPage), typeof(SecondPage) }, restored.GetHistory().Select(p => p.GetType()));
            Assert.IsType<ThirdPage>(restored.GetCurrentPage());
        }
    }
}
