using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Services;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    public class SelectDialogTests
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

        public SelectDialogTests()
        {
            // the platform's facts, as a program's start sets them (the dialog's expression hooks read them)
            global::Platform.AutoDetect();
            FormsTestPlatform.Init();
        }

        [Fact]
        public async Task TappingAnOptionOfTheSelectDialogHandsItBackAndClosesTheDialog()
        {
            var wrapper = new Wrapper();
            wrapper.ExcludeServiceScope("Platform", "Android");
            wrapper.Services.AddFromAssembly<StandardDialogService>();
            wrapper.Services.AddFromAssembly<NoBluetoothService>();
            var chosen = new TaskCompletionSource<Option>();
            var root = await Device.InvokeOnMainThreadAsync(() => new RootPageControl(new NullRootPageContext(), new Window(wrapper)));

            new StandardDialogService().OpenSelectDialog(new SelectDialogParameters(root)
            {
                Options = ImmutableArray.Create(Option.From("de", "Germany"), Option.From("fr", "France")),
                HandleResult = option => chosen.SetResult(option),
            });
            IOptionListControl list = null;
            for (var i = 0; i < 100 && list == null; i++)
            {
                await Task.Delay(50);
                list = await Device.InvokeOnMainThreadAsync(() => root.GetDetailPage().Descendants().OfType<IOptionListControl>().FirstOrDefault(l => l.GetOptions().Count > 0));
            }
            await Device.InvokeOnMainThreadAsync(() => list.SendOptionSelected(list.GetOptions().Single(o => o.Title == "France").Key));

            Assert.Equal((OptionKey)"fr", (await chosen.Task).Key);
            Assert.False(await Device.InvokeOnMainThreadAsync(() => root.HasDialog(d => true)));
        }
    }
}
