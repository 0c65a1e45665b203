/*
 * Hotel button: a toggle tile whose subtitle shows how long the current hotel record has lasted,
 * in hours and minutes. A click flips IsRunning, repaints, and opens TimeRecordPage_Hotel with the
 * open record or a new HOTEL record. Unlike the drive tile, it has no auto-pause path. Its layout
 * and subtitle depend only on IsRunning, and its title stays fixed.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Logging;
using ALVITIA.Standard;
using System;
using System.Threading.Tasks;

namespace ALVITIA.Retail {
    public class TimeRecordButton_Hotel : TimeRecordToggleButton {
        public TimeRecordButton_Hotel( IWindowContext window_context ) : base( window_context ) {
            this.UpdateState();

            this.icon.FontIcon = AssetsSyvonex.FONT_ICON_HOTEL_WHITE;
            this.layout.Children.Add( this.icon );

            this.title.Text = "#hotel".Translate();
            this.layout.Children.Add( this.title );

            this.layout.Children.Add( this.subtitle );
        }
        protected override void OnClicked() {
            this.IsRunning = !this.IsRunning;
            Log.Debug( "Hotel IsRunning: {0}", IsRunning );

            this.UpdateState();

            // There is no auto-pause early return here, so every click opens the page.
            if (this.time_record is null || this.time_record.IsFinished) {
                this.time_record = TimeRecordModel.Create( this._wrapper, TimeRecordType.HOTEL, ServerIdentifier.NONE );
            }
            this._window_context.GetNavigation().NavigateTo( new TimeRecordPage_Hotel( this._window_context, time_record: this.time_record ) );
        }
        protected override void UpdateState() {
            // IsAutoPaused is not used here, but the base UpdateState still uses it when choosing
            // the background colour.
            this.layout.Mode = this.IsRunning ? TimeRecordButtonLayoutMode.Running : TimeRecordButtonLayoutMode.NotRunning;
            Forms.Properties.ValidationScope.IsVisible[this.subtitle] = this.IsRunning;

            this.layout.ForceLayout();
            
            base.UpdateState();
        }
        public override Task OnTimeLoopAsync() {
            if (this.time_record is { }) {
                if (!this.time_record.IsFinished) {
                    var now = UnixTimestamp.Now;
                    // Elapsed time runs from start to now. Adding the span to today's midnight and
                    // formatting it as HH:mm drops seconds and whole days, so days are prefixed:
                    // 26 h 5 min gives "1 Tag 02:05".
                    var date_diff = now - this.time_record.time_record_time_start;
                    string time = (DateTime.Today + date_diff).ToString( "HH:mm" );

                    if (date_diff.Days > 1) {
                        time = $"{date_diff.Days} Tage {time}";
                    }
                    else if (date_diff.Days == 1) {
                        time = $"{date_diff.Days} Tag {time}";
                    }

                    this.subtitle.Text = time;
                }
                else if (this.time_record is { } && this.time_record.IsFinished) {
                    var date_diff = this.time_record.time_record_time_stop - this.time_record.time_record_time_start;
                    // A finished stay of a day or more shows "00:00" instead of its length.
                    string time = date_diff.Days > 0 ? "00:00" : (DateTime.Today + date_diff).ToString( "HH:mm" );

                    this.subtitle.Text = time;
                }
                else {
                    this.subtitle.Text = "00:00";
                }
            }

            return Task.CompletedTask;
        }
    }
}
