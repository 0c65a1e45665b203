using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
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

        /// <summary>
        /// Searches its cities as MaterialListPage does: the rows are read once per search and
        /// kept until the list clears the custom search.
        /// </summary>
        private sealed class CustomSearchCityPage : ListPage
        {
            private readonly List<string> _cities;
            private IReadOnlyList<Item> _for_search;

            public CustomSearchCityPage(IWindowContext window_context, List<string> cities) : base(window_context, "#cities") => _cities = cities;

            protected override bool _isSearchEnabled => true;
            protected override bool _isCustomSearchEnabled => true;
            protected override Task<IReadOnlyList<Item>> _updateListInternalAsync() => Task.FromResult<IReadOnlyList<Item>>(_cities.Select(c => new TableItem<string>(c)).ToArray());
            protected override async Task<IReadOnlyList<Item>> _customSearchInternalAsync(string[] search_terms) => _for_search ??= await _updateListInternalAsync();
            protected override void _customSearchClear() => _for_search = null;
        }

        private sealed class CustomSearchCityConfiguration : BaseListPageControlConfiguration
        {
            private readonly List<string> _cities;
            private IReadOnlyList<Item> _for_search;
            public Task Gate = Task.CompletedTask;

            public CustomSearchCityConfiguration(IWindowContext window_context, List<string> cities) : base(window_context, new CityListPage(window_context)) => _cities = cities;

            protected override bool _isSearchEnabled => true;
            protected override bool _isCustomSearchEnabled => true;
            protected override Task<IReadOnlyList<Item>> _updateListInternalAsync() => Task.FromResult<IReadOnlyList<Item>>(_cities.Select(c => new TableItem<string>(c)).ToArray());
            protected override async Task<IReadOnlyList<Item>> _customSearchInternalAsync(string[] search_terms)
            {
                await Gate;
                return _for_search ??= await _updateListInternalAsync();
            }
            protected override void _customSearchClear() => _for_search = null;
        }

        public sealed class NoteTable : Table
        {
            public NoteTable() : base("test_preload_note", typeof(NoteModel)) { }
        }

        [Table("test_preload_note")]
        public sealed class NoteModel : Model<NoteTable>
        {
            public NoteModel(ModelParameters parameters) : base(parameters) { }

            protected override Task _preloadAsync(Item item)
            {
                item.SetParam("note text for the cell");
                return Task.CompletedTask;
            }

            protected override string _getDisplayNameLong() => "note about berlin";
        }

        private sealed class NoteListPage : ListPage
        {
            private readonly NoteModel _note;

            public NoteListPage(IWindowContext window_context, NoteModel note) : base(window_context, "#notes") => _note = note;

            protected override bool _isSearchEnabled => true;

            protected override Task<IReadOnlyList<Item>> _updateListInternalAsync() => Task.FromResult<IReadOnlyList<Item>>(new Item[] { new TableItem<NoteModel>(_note) });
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
        /// A reload (the list pulled down, or the page shown again) searches the new rows for the
        /// search text that is still given, on a list page and on a list of a configuration.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task AReloadSearchesTheNewRowsForTheSearchStillGiven(bool list_page)
        {
            var window_context = _windowContext();
            var cities = new List<string> { "berlin", "hamburg" };
            var control = await Device.InvokeOnMainThreadAsync(() => new ListPageControl(window_context, list_page
                ? new CustomSearchCityPage(window_context, cities)
                : new CustomSearchCityConfiguration(window_context, cities)));
            await Device.InvokeOnMainThreadAsync(() => control.TriggerUpdateListAsync());
            await Device.InvokeOnMainThreadAsync(() => control.SearchAsync("ber"));

            cities.Add("bergen");
            await Device.InvokeOnMainThreadAsync(() => control.TriggerUpdateListAsync());

            Assert.Equal(new object[] { "berlin", "bergen" }, control.Source.Select(i => i.Payload).OfType<string>());
        }

        [Fact]
        public async Task EmptyingTheSearchBoxWhileASearchRunsEndsTheSpinner()
        {
            var window_context = _windowContext();
            var gate = new TaskCompletionSource<bool>();
            var configuration = new CustomSearchCityConfiguration(window_context, new List<string> { "berlin", "hamburg" });
            var control = await Device.InvokeOnMainThreadAsync(() => new ListPageControl(window_context, configuration));
            await Device.InvokeOnMainThreadAsync(() => control.TriggerUpdateListAsync());

            configuration.Gate = gate.Task;
            var search = Device.InvokeOnMainThreadAsync(() => control.SearchAsync("ber"));
            await Device.InvokeOnMainThreadAsync(() => control.SearchAsync(""));
            gate.SetResult(true);
            await search;

            Assert.False(await Device.InvokeOnMainThreadAsync(() => control.Descendants().OfType<ListControl>().Single().IsRefreshing));
            Assert.Equal(new object[] { "berlin", "hamburg" }, control.Source.Select(i => i.Payload).OfType<string>());
        }

        private static IWindowContext _windowContext()
        {
            var wrapper = new Wrapper();
            wrapper.ExcludeServiceScope("Platform", "Android");
            wrapper.Services.AddFromAssembly<ListPageControl>();
            wrapper.Services.AddFromAssembly<NoBluetoothService>();
            return new NullWindowContext(wrapper);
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

        [Fact]
        public async Task TheListReadiesEachRowsEntryThroughItsModel()
        {
            Tables.Register(new[]
            {
                new TableDefinition("test_preload_note", "default", "Note", typeof(NoteModel),
                    () => TableFactory<NoteTable>.StaticInstance, p => new NoteModel(p), w => null),
            });
            var wrapper = new Wrapper();
            wrapper.ExcludeServiceScope("Platform", "Android");
            wrapper.Services.AddFromAssembly<ListPageControl>();
            wrapper.Services.AddFromAssembly<NoBluetoothService>();
            var window_context = new NullWindowContext(wrapper);
            var note = new NoteModel(TableInstance.Create(wrapper, ServerIdentifier.Primary));
            var control = await Device.InvokeOnMainThreadAsync(() => new ListPageControl(window_context, new NoteListPage(window_context, note)));

            await Device.InvokeOnMainThreadAsync(() => control.TriggerUpdateListAsync());

            Assert.Equal("note text for the cell", control.Source.OfType<TableItem<NoteModel>>().Single().GetParam<string>());

            // a row is found by its name, as a shop by the name the shop list shows
            await Device.InvokeOnMainThreadAsync(() => control.SearchAsync("berlin"));
            Assert.Single(control.Source.OfType<TableItem<NoteModel>>());
        }
    }
}
