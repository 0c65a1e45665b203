/*
 * Fuel button: a one-shot tile that never toggles. Each click creates a new FUEL record and opens
 * TimeRecordPage_Fuel with it, and the timer tick leaves the tile unchanged.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Logging;
using ALVITIA.Standard;
using System.Threading.Tasks;

namespace ALVITIA.Retail {
    public class TimeRecordButton_Fuel : TimeRecordInstantButton {
        public TimeRecordButton_Fuel( IWindowContext window_context ) : base( window_context ) {
            this.UpdateState();

            this.icon.FontIcon = AssetsSyvonex.FONT_ICON_EV_STATION_WHITE;
            this.layout.Children.Add( this.icon );

            this.title.Text = "#refueling".Translate();
            this.layout.Children.Add( this.title );
        }
        public override void Load(TimeRecordModel time_record) {
            // The loaded record is only stored; because a click always replaces it, the stored
            // record never reaches the page.
            this.time_record = time_record;
            this.UpdateState();
        }
        protected override void OnClicked() {
            this.UpdateState();

            // A new record is created on every click, even if one was loaded or made before.
            this.time_record = TimeRecordModel.Create( this._wrapper, TimeRecordType.FUEL, ServerIdentifier.NONE );
            this._window_context.GetNavigation().NavigateTo( new TimeRecordPage_Fuel( this._window_context, time_record: this.time_record ) );
        }
        public override Task OnTimeLoopAsync() {
            return Task.CompletedTask;
        }
    }
}
