/*
 * Other button: the toggle tile for records of type OTHER. Its flow matches the drive tile. A
 * click flips IsRunning and repaints, stops early if the record is auto-paused, and otherwise
 * opens TimeRecordPage_Other with the open record or a new one. Each timer tick sets the title to
 * the chosen OTHER sub-type name and sets the subtitle to the elapsed, paused or final duration in
 * HH:mm:ss.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Logging;
using ALVITIA.Standard;
using System;
using System.Threading.Tasks;

namespace ALVITIA.Retail {
    public class TimeRecordButton_Other : TimeRecordToggleButton {
        public TimeRecordButton_Other( IWindowContext window_context ) : base( window_context ) {
            this.UpdateState();

            this.icon.FontIcon = AssetsSyvonex.FONT_ICON_BUILD_WHITE;
            this.layout.Children.Add( this.icon );

            this.title.Text = "#other".Translate();
            this.layout.Children.Add( this.title );

            this.layout.Children.Add( this.subtitle );
        }
        protected override void OnClicked() {
            // Because the flag is toggled first, an auto-paused click still flips IsRunning even
            // though nothing opens.
            this.IsRunning = !this.IsRunning;
            Log.Debug( "Other IsRunning: {0}", IsRunning );

            this.UpdateState();
            // Once the record is auto-paused, the click ends after the repaint.
            if (this.time_record is { } && this.time_record.IsAutoPaused) {
                return;
            }
            else if (this.time_record is null || this.time_record.IsFinished) {
                // Only a missing or finished record leads to a new OTHER record; an open one is
                // handed to the page again.
                this.time_record = TimeRecordModel.Create( this._wrapper, TimeRecordType.OTHER, ServerIdentifier.NONE );
            }
            this._window_context.GetNavigation().NavigateTo( new TimeRecordPage_Other( this._window_context, time_record: this.time_record ) );
        }
        protected override void UpdateState() {
            // The tile keeps its running layout and visible subtitle while auto-paused, so the
            // paused duration stays on screen.
            this.layout.Mode = (this.IsRunning || this.IsAutoPaused) ? TimeRecordButtonLayoutMode.Running : TimeRecordButtonLayoutMode.NotRunning;
            Forms.Properties.ValidationScope.IsVisible[this.subtitle] = this.IsRunning || this.IsAutoPaused;

            this.layout.ForceLayout();

            base.UpdateState();
        }
        public override Task OnTimeLoopAsync() {
            if (this.time_record is { }) {
                string service_name = "#other".Translate();
                // The name lookup needs a saved record (id above zero) that is open or
                // auto-paused, and a time_record_param_text_2 present in the OTHER options. An
                // empty value or an unknown key keeps the translated "#other".
                if (this.time_record.id > 0) {
                    if (!this.time_record.IsFinished || this.time_record.IsAutoPaused) {
                        var options = this.Wrapper.Get<TimeRecordService>().ListRecordTypeSub[TimeRecordType.OTHER];
                        if (options is { } && !String.IsNullOrEmpty( this.time_record.time_record_param_text_2 ) && options.ContainsKey( this.time_record.time_record_param_text_2 )) {
                            service_name = options[this.time_record.time_record_param_text_2];
                        }
                    }
                }

                this.title.Text = service_name;

                if (this.time_record.IsAutoPaused) {
                    // The paused duration is stop minus start and does not grow. Formatting it
                    // from today's midnight shows only the part under a day, so for example 2 days
                    // 0 h 15 min becomes "2 Tage 00:15:00", followed by the paused hint.
                    var date_diff = this.time_record.time_record_time_stop - this.time_record.time_record_time_start;
                    string time = (DateTime.Today + date_diff).ToString( "HH:mm:ss" );

                    if (date_diff.Days > 1) {
                        time = $"{date_diff.Days} Tage {time}";
                    }
                    else if (date_diff.Days == 1) {
                        time = $"{date_diff.Days} Tag {time}";
                    }

                    time += $" {"#hint paused".Translate()}";

                    this.subtitle.Text = time;
                }
                else if (!this.time_record.IsFinished) {
                    var now = UnixTimestamp.Now;
                    // An open record counts from its start up to the current time on every tick.
                    var date_diff = now - this.time_record.time_record_time_start;
                    string time = (DateTime.Today + date_diff).ToString( "HH:mm:ss" );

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
                    // A finished span of a day or more is shown as "00:00:00".
                    string time = date_diff.Days > 0 ? "00:00:00" : (DateTime.Today + date_diff).ToString( "HH:mm:ss" );

                    this.subtitle.Text = time;
                }
                else {
                    this.subtitle.Text = "00:00:00";
                }
            }

            return Task.CompletedTask;
        }
    }
}
