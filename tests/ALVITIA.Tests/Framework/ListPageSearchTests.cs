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
        }

        private sealed class NoteListPage : ListPage
        {
            private readonly NoteModel _note;

            public NoteListPage(IWindowContext window_context, NoteModel note) : base(window_context, "#notes") => _note = note;

            protected override bool _isSearchEnabled => false;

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
        }
    }
}
