/*
 * Parking button: a one-shot tile. Every click creates a new PARKING record and opens
 * TimeRecordPage_Parking with it. The timer tick does nothing, so the tile always shows its icon
 * and fixed title.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Logging;
using ALVITIA.Standard;
using System.Threading.Tasks;

namespace ALVITIA.Retail {
    public class TimeRecordButton_Parking : TimeRecordInstantButton {
        public TimeRecordButton_Parking( IWindowContext window_context ) : base( window_context ) {
            this.UpdateState();

            this.icon.FontIcon = AssetsSyvonex.FONT_ICON_LOCAL_PARKING_WHITE;
            this.layout.Children.Add( this.icon );

            this.title.Text = "#parking".Translate();
            this.layout.Children.Add( this.title );
        }
        public override void Load(TimeRecordModel time_record) {
            // Storing the record only affects what later code reads from time_record; OnClicked
            // replaces it before navigating.
            this.time_record = time_record;
            this.UpdateState();
        }
        protected override void OnClicked() {
            this.UpdateState();

            // Each click starts a fresh record, whatever record is currently stored.
            this.time_record = TimeRecordModel.Create( this._wrapper, TimeRecordType.PARKING, ServerIdentifier.NONE );
            this._window_context.GetNavigation().NavigateTo( new TimeRecordPage_Parking( this._window_context, time_record: this.time_record ) );
        }
        public override Task OnTimeLoopAsync() {
            return Task.CompletedTask;
        }
    }
}
