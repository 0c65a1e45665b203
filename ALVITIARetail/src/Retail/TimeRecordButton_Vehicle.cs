/*
 * Vehicle tile, plus a container that shows either the vehicle tile or the carsharing tile. The
 * vehicle tile's title is the current vehicle's licence plate, and its subtitle is today's first
 * and last mileage readings. It loads both readings from TimeVehicleService in UpdateState, and
 * OnTimeLoopAsync only formats those cached values. TimeRecordButton_VehicleCarsharing owns both
 * tiles. On each tick it puts the carsharing tile in place while a carsharing record is open, and
 * the vehicle tile otherwise.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Logging;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Retail {
    public class TimeRecordButton_Vehicle : TimeRecordToggleButton, ITimeRecordButton_Vehicle {
        /// <summary>
        /// Cached by UpdateState and read on each tick; null when there is no record or the record
        /// has no vehicle.
        /// </summary>
        public TimeRecordModel time_record_mileage_start;
        public TimeRecordModel time_record_mileage_stop;

        protected override Color BackgroundColor_IsRunning => Color.FromHex( "#9C27B0" );
        protected override Color BackgroundColor_IsRunningPressed => Color.FromHex( "#7B1FA2" );
        protected override Color BackgroundColor_IsNotRunning => Color.FromHex( "#673AB7" );
        protected override Color BackgroundColor_IsNotRunningPressed => Color.FromHex( "#512DA8" );


        /// <summary>
        /// Exposes the loaded vehicle record through ITimeRecordButton_Vehicle.
        /// </summary>
        public TimeRecordModel TimeRecordVehicle => this.time_record;


        public TimeRecordButton_Vehicle( IWindowContext window_context ) : base( window_context ) {
            this.UpdateState();

            this.icon.FontIcon = AssetsSyvonex.FONT_ICON_LOCAL_SHIPPING_WHITE;
            this.layout.Children.Add( this.icon );

            this.title.Text = "#vehicle".Translate();
            this.layout.Children.Add( this.title );

            this.layout.Children.Add( this.subtitle );
        }
        protected override void OnClicked() {
            this.IsRunning = !this.IsRunning;
            Log.Debug( "Vehicle/Carsharing IsRunning: {0}", IsRunning );

            this.UpdateState();

            // The page is opened without the record, unlike the other toggle tiles.
            this._window_context.GetNavigation().NavigateTo( new TimeRecordPage_Vehicle( this._window_context ) );
        }
        protected override void UpdateState() {
            var record_service = this.Wrapper.Get<TimeRecordService>();
            var vehicle_service = this.Wrapper.Get<TimeVehicleService>();


            if (this.time_record is { }) {
                var tr_vehicle = this.time_record.GetVehicle();
                if (tr_vehicle is { }) {
                    // Mileage is refreshed only when UpdateState runs, so the km shown stays as it
                    // was at the last load, click or repaint.
                    this.time_record_mileage_start = vehicle_service.GetFirstMileageRecord( tr_vehicle, Date.Today );
                    this.time_record_mileage_stop = vehicle_service.GetLastMileageRecord( tr_vehicle, Date.Today );
                }
                else {
                    this.time_record_mileage_start = null;
                    this.time_record_mileage_stop = null;
                }
            }
            else {
                this.time_record_mileage_start = null;
                this.time_record_mileage_stop = null;
            }

            // Only IsRunning sets the layout here; the subtitle's visibility flag is not touched.
            this.layout.Mode = this.IsRunning ? TimeRecordButtonLayoutMode.Running : TimeRecordButtonLayoutMode.NotRunning;
            this.layout.ForceLayout();


            base.UpdateState();
        }
        public override Task OnTimeLoopAsync() {
            if (this.time_record is { } && !this.time_record.IsFinished) {
                // A missing vehicle or plate falls back to the literal "#unknown", which is not
                // passed through Translate.
                this.title.Text = this.time_record?.GetVehicle()?.time_vehicle_license_plate ?? "#unknown";

                // NullIfZero makes a zero reading count as missing. For example, a start of 1200
                // and a stop of 1350 give "km 1200 - 1350", and a start of 0 gives an empty
                // km_start.
                string km_start = this.time_record_mileage_start?.time_record_param_id_1?.NullIfZero()?.ToString() ?? "";
                string km_stop = this.time_record_mileage_stop?.time_record_param_id_1?.NullIfZero()?.ToString() ?? "";

                if (!String.IsNullOrWhiteSpace( km_start ) && !String.IsNullOrWhiteSpace( km_stop )) {
                    this.subtitle.Text = $"km {km_start} - {km_stop}";
                }
                else if (!String.IsNullOrWhiteSpace( km_start )) {
                    this.subtitle.Text = $"km {km_start} -";
                }
                else {
                    // This is reached when there is no start reading, even if a stop reading
                    // exists.
                    this.subtitle.Text = "km";
                }
            }
            else {
                // A missing or finished record resets the tile to its translated default title and
                // clears the subtitle.
                this.title.Text = "#vehicle".Translate();
                this.subtitle.Text = "";
            }

            return Task.CompletedTask;
        }
    }


    /// <summary>
    /// Holds one vehicle tile and one carsharing tile and shows one of them at a time as Content.
    /// Content stays unset until the first OnTimeLoopAsync.
    /// </summary>
    public class TimeRecordButton_VehicleCarsharing : ContentView {
        private readonly IWindowContext _window_context;
        private readonly TimeRecordButton_Vehicle button_event_vehicle;
        private readonly TimeRecordButton_Carsharing button_event_carsharing;


        public TimeRecordButton_VehicleCarsharing( IWindowContext window_context ) : base() {
            this._window_context = window_context;
            this.button_event_vehicle = new TimeRecordButton_Vehicle( window_context ) {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            this.button_event_carsharing = new TimeRecordButton_Carsharing( window_context ) {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // Copies the vehicle tile's height request so the container's size request matches it.
            this.HeightRequest = this.button_event_vehicle.HeightRequest;
        }

        public async Task OnTimeLoopAsync() {
            if (this.button_event_carsharing.TimeRecord is { } && !this.button_event_carsharing.TimeRecord.IsFinished) {
                // The reference check assigns Content only when the tile actually changes, not on
                // every tick.
                if (!ReferenceEquals( this.Content, this.button_event_carsharing )) {
                    this.Content = this.button_event_carsharing;
                }
                await this.button_event_carsharing.OnTimeLoopAsync();
            }
            else  {
                if (!ReferenceEquals( this.Content, this.button_event_vehicle )) {
                    this.Content = this.button_event_vehicle;
                }
                await this.button_event_vehicle.OnTimeLoopAsync();
            }
        }
        public void Load() {
            var time_record_service = this._window_context.Wrapper.Get<TimeRecordService>();

            // Loads each tile with the latest unfinished record of its own type, then runs one
            // tick without awaiting it so the right tile shows at once.
            this.button_event_carsharing.Load( time_record_service.LastUnfinishedTimeRecord( TimeRecordType.CARSHARING ) );
            this.button_event_vehicle.Load( time_record_service.LastUnfinishedTimeRecord( TimeRecordType.VEHICLE ) );

            Tasks.Forget( this.OnTimeLoopAsync() );
        }
    }
}
