using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    public class ListPageSearchTests
    {
        private sealed class CityListPage : ListPage
        {
            public CityListPage(IWindowContext window_context) : base(window_context, "#cities") { }

            protected override bool _isSearchEnabled => true;
            protected override bool _shouldShowButtonNew() => false;

            protected override Task<IReadOnlyList<Item>> _updateListInternalAsync() => Task.FromResult<IReadOnlyList<Item>>(new Item[]
            {
                new HeaderItem2<string>("north"), new TableItem<string>("hamburg"), new TableItem<string>("kiel"),
                new HeaderItem2<string>("east"), new TableItem<string>("berlin"), new TableItem<string>("dresden"),
            });
        }

        public ListPageSearchTests()
        {
            FormsTestPlatform.Init();
        }

        [Fact]
        public async Task SearchKeepsMatchingRowsUnderTheirHeaderAndDropsGroupsWithoutMatches()
        {
            var wrapper = new Wrapper();
            wrapper.ExcludeServiceScope("Platform", "Android");
            wrapper.Services.AddFromAssembly<ListPageControl>();
            wrapper.Services.AddFromAssembly<NoBluetoothService>();
            var window_context = new NullWindowContext(wrapper);
            var control = await Device.InvokeOnMainThreadAsync(() => new ListPageControl(window_context, new CityListPage(window_context)));
            await Device.InvokeOnMainThreadAsync(() => control.TriggerUpdateListAsync());

            await Device.InvokeOnMainThreadAsync(() => control.SearchAsync("BER"));

            Assert.Equal(new object[] { "east", "berlin" }, control.Source.Select(i => i.Payload));
        }

        /// <summary>
        /// The window's progress overlay, started as a list page appears, ends once the list has
        /// loaded.
        /// </summary>
        [Fact]
        public async Task TheProgressOverlayEndsOnceTheAppearingListHasLoaded()
        {
            var wrapper = new Wrapper();
            wrapper.ExcludeServiceScope("Platform", "Android");
            wrapper.Services.AddFromAssembly<ListPageControl>();
            wrapper.Services.AddFromAssembly<NoBluetoothService>();
            var window_context = new NullWindowContext(wrapper);
            var control = await Device.InvokeOnMainThreadAsync(() => new ListPageControl(window_context, new CityListPage(window_context)));

            await Device.InvokeOnMainThreadAsync(async () =>
            {
                await ((IControlWithNavigationEvents)control).WhenAppearingAsync();
                await ((IControlWithNavigationEvents)control).WhenAppearedAsync();
            });

            Assert.False(window_context.GetWindowProgressHandler().IsRunning(WindowProgressHandler.TokenIsRefreshing));
        }
    }
}
