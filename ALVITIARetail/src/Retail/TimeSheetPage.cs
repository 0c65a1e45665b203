using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// The time sheet: one tile per kind of time record (trip, other work, hotel, vehicle, fuel,
    /// parking, comment). A running record of a kind shows on its tile; while the page is shown
    /// the tiles update every second.
    /// </summary>
    public sealed class TimeSheetPage : PageControl
    {
        private readonly ImmutableArray<TimeRecordButton> _tiles;
        private readonly TimeRecordButton_VehicleCarsharing _tile_vehicle;
        private bool _is_shown;

        public TimeSheetPage(IWindowContext window_context)
            : base(window_context, "#time sheet")
        {
            _tiles = ImmutableArray.Create<TimeRecordButton>(
                new TimeRecordButton_Drive(window_context),
                new TimeRecordButton_Other(window_context),
                new TimeRecordButton_Hotel(window_context),
                new TimeRecordButton_Fuel(window_context),
                new TimeRecordButton_Parking(window_context),
                new TimeRecordButton_Comment(window_context));

            var service = _wrapper.Get<TimeRecordService>();
            _tiles[0].Load(service.LastUnfinishedTimeRecord(TimeRecordType.DRIVE));
            _tiles[1].Load(service.LastUnfinishedTimeRecord(TimeRecordType.OTHER));
            _tiles[2].Load(service.LastUnfinishedTimeRecord(TimeRecordType.HOTEL));
            _tile_vehicle = new TimeRecordButton_VehicleCarsharing(window_context) { HeightRequest = 80 };
            _tile_vehicle.Load();

            var layout = new StackLayout { Padding = new Thickness(10), Spacing = 10 };
            foreach (var tile in _tiles)
            {
                tile.HeightRequest = 80;
                layout.Children.Add(tile);
            }
            layout.Children.Insert(3, _tile_vehicle);
            Content = new ScrollView { Content = layout };
        }

        protected override Task WhenAppearedAsync()
        {
            _is_shown = true;
            Device.StartTimer(System.TimeSpan.FromSeconds(1), () =>
            {
                if (_is_shown)
                {
                    Tasks.Forget(_updateTilesAsync());
                }
                return _is_shown;
            });
            return base.WhenAppearedAsync();
        }

        protected override void WhenDisappeared()
        {
            _is_shown = false;
            base.WhenDisappeared();
        }

        private async Task _updateTilesAsync()
        {
            foreach (var tile in _tiles)
            {
                await tile.OnTimeLoopAsync();
            }
            await _tile_vehicle.OnTimeLoopAsync();
        }
    }
}
