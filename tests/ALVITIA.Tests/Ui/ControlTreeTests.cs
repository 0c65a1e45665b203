using System.Collections.Generic;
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
    public class ControlTreeTests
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

        /// <summary>
        /// The tree of a window holds an open dialog's buttons, each given an automation id (a generated one is unique),
        /// and a filter on type and text finds one of them.
        /// </summary>
        [Fact]
        public async Task TreeOfAWindowFindsADialogButtonByTypeAndTextUnderAUniqueAutomationId()
        {
            FormsTestPlatform.Init();
            var wrapper = new Wrapper();
            wrapper.ExcludeServiceScope("Platform", "Android");
            wrapper.Services.AddFromAssembly<StandardDialogService>();
            wrapper.Services.AddFromAssembly<NoBluetoothService>();
            var root = await Device.InvokeOnMainThreadAsync(() => new RootPageControl(new NullRootPageContext(), new Window(wrapper)));
            ButtonDialog.Open(root, "Sync", "Now?", "Yes", null, "No", _ => { });
            for (var i = 0; i < 100 && !await Device.InvokeOnMainThreadAsync(() => root.HasDialog(d => true)); i++)
                await Task.Delay(50);

            var (found, ids) = await Device.InvokeOnMainThreadAsync(() =>
            {
                ControlTrees.ScheduleInvalidation();
                var tree = ControlTrees.Get(root);
                var all = new List<string>();
                tree.ForEachNode((index, depth, node) => { if (node.ManagedObject != null) all.Add(node.AutomationId); });
                return (tree.FindElement(new Dictionary<string, string> { { "type", nameof(TextButton) }, { "Text", "No" } }), all);
            });

            Assert.NotNull(found);
            Assert.StartsWith("TextButton_", found.AutomationId);
            Assert.All(ids, id => Assert.False(string.IsNullOrEmpty(id)));
            Assert.Single(ids, found.AutomationId);
        }
    }
}
