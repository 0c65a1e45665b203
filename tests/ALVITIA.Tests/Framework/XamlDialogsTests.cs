using System;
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
    /// <summary>
    /// The four XAML dialogs of the framework, each built from its .xaml, opened and answered by a button,
    /// and the date control's picker dialog.
    /// </summary>
    public class XamlDialogsTests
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

        private readonly RootPageControl _root;

        public XamlDialogsTests()
        {
            FormsTestPlatform.Init();
            var wrapper = new Wrapper();
            wrapper.ExcludeServiceScope("Platform", "Android");
            wrapper.Services.AddFromAssembly<StandardDialogService>();
            wrapper.Services.AddFromAssembly<NoBluetoothService>();
            _root = Device.InvokeOnMainThreadAsync(() => new RootPageControl(new NullRootPageContext(), new Window(wrapper))).Result;
        }

        private async Task<T> _waitFor<T>(Func<T, bool> match) where T : class
        {
            T found = null;
            for (var i = 0; i < 100 && found == null; i++)
            {
                await Task.Delay(50);
                found = await Device.InvokeOnMainThreadAsync(() => _root.GetDetailPage().Descendants().OfType<T>().FirstOrDefault(match));
            }
            Assert.NotNull(found);
            return found;
        }

        private async Task _click(string text)
        {
            var button = await _waitFor<TextButton>(b => b.Text == text);
            await Device.InvokeOnMainThreadAsync(() => button.ClickedCommand.Execute(null));
        }

        private Task<bool> _hasDialog() => Device.InvokeOnMainThreadAsync(() => _root.HasDialog(d => true));

        [Fact]
        public async Task ButtonDialogHandsBackTheTextOfTheTappedButton()
        {
            var result = new TaskCompletionSource<string>();
            new StandardDialogService().OpenButtonDialog(new ButtonDialogParameters(_root)
            {
                Title = "Sync", Message = "Now?", ButtonPositive = "Yes", ButtonNeutral = "Later", ButtonNegative = "No",
                HandleResult = res => result.SetResult(res),
            });
            await _click("Later");

            Assert.Equal("Later", await result.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.False(await _hasDialog());
        }

        [Fact]
        public async Task ConfirmDialogReportsCancelAsNotAccepted()
        {
            var result = new TaskCompletionSource<bool>();
            new StandardDialogService().OpenConfirmDialog(new ConfirmDialogParameters(_root)
            {
                Title = "Delete", Message = "Sure?", ButtonConfirm = "Delete", ButtonCancel = "Keep",
                HandleResult = res => result.SetResult(res),
            });
            await _click("Keep");

            Assert.False(await result.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.False(await _hasDialog());
        }

        [Fact]
        public async Task EntryDialogHandsBackTheTypedTextWhenAccepted()
        {
            var result = EntryDialog.Open(_root, "Name", "Your name", "name", "OK", "Cancel");
            var dialog = await _waitFor<EntryDialog>(d => true);
            var entry = await Device.InvokeOnMainThreadAsync(() => dialog.Descendants().OfType<TextEditControl>().Single());
            await Device.InvokeOnMainThreadAsync(() => entry.Text = "Anna");
            await _click("OK");

            Assert.Equal("Anna", await result.WaitAsync(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public async Task DatePickerOkTakenWhileTheDayWheelSettlesGivesTheDayItSettlesOn()
        {
            var control = await Device.InvokeOnMainThreadAsync(() => new DateControl(_root) { Date = Date.FromDateTime(new DateTime(2024, 3, 10)) });
            await Device.InvokeOnMainThreadAsync(control.SendOpenDialog);
            var day = (await _waitFor<DatePickerControl>(d => true)).Children.OfType<PickerControl>().First();
            // OK is tapped while the day wheel still snaps; the snap then ends on the 12th
            await Device.InvokeOnMainThreadAsync(() => day.IsBusy = true);
            await _click("#ok".Translate());
            await Device.InvokeOnMainThreadAsync(() => { day.IsBusy = false; day.SelectedOption = day.ItemsArray.Single(o => o.Key == (OptionKey)"12"); });
            for (var i = 0; i < 100 && await _hasDialog(); i++)
                await Task.Delay(50);

            Assert.Equal(new DateTime(2024, 3, 12), await Device.InvokeOnMainThreadAsync(() => control.Date.DateTime));
        }

        [Fact]
        public async Task ProgressDialogClosesWhenTheWorkStopsRunning()
        {
            var running = true;
            ProgressDialog2.Start(_root, "Loading", "test", () => running, out var send_progress);
            await _waitFor<ProgressDialog2>(d => true);
            send_progress((0, 10, 5, "Half"));
            await _waitFor<ProgressDialog2>(d => d.ProgressBar.Progress == 0.5 && d.Label.Text == "Half");

            running = false;
            for (var i = 0; i < 100 && await _hasDialog(); i++)
                await Task.Delay(50);
            Assert.False(await _hasDialog());
        }
    }
}
