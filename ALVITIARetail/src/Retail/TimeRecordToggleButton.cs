/*
 * Base for toggle tiles. It keeps IsRunning and IsAutoPaused, derives both from the record passed
 * to Load, and picks the background colour from them together with IsPressed.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail {
    public abstract class TimeRecordToggleButton : TimeRecordButton {
        /// <summary>
        /// Set by Load from the record, and flipped by the subclasses' OnClicked.
        /// </summary>
        public bool IsRunning { get; set; }
        public bool IsAutoPaused { get; set; }


        protected virtual Color BackgroundColor_IsRunning => Color.FromHex( "#8BC34A" );
        protected virtual Color BackgroundColor_IsRunningPressed => Color.FromHex( "#689F38" );
        protected virtual Color BackgroundColor_IsNotRunning => Color.FromHex( "#2196F3" );
        protected virtual Color BackgroundColor_IsNotRunningPressed => Color.FromHex( "#1976D2" );

        /// <summary>
        /// Used whether or not the tile is pressed.
        /// </summary>
        protected virtual Color BackgroundColor_IsPaused => Color.FromHex( "#c3bf4a" );


        protected TimeRecordToggleButton( IWindowContext window_context ) : base( window_context ) {
        }

        public override void Load(TimeRecordModel time_record) {
            this.time_record = time_record;

            // A null record counts as neither running nor paused; a record can be finished and
            // auto-paused at the same time, giving IsRunning false and IsAutoPaused true.
            this.IsRunning = this.time_record is { } && !this.time_record.IsFinished;

            this.IsAutoPaused = this.time_record is { } && this.time_record.IsAutoPaused;


            this.UpdateState();
        }
        protected override void UpdateState() {
            // Auto-pause takes precedence over running. Otherwise, being pressed selects the
            // darker variant of the running or not-running colour.
            var color = this.IsPressed
                ? this.IsAutoPaused
                    ? this.BackgroundColor_IsPaused
                    : this.IsRunning ? this.BackgroundColor_IsRunningPressed : this.BackgroundColor_IsNotRunningPressed
                : this.IsAutoPaused
                    ? this.BackgroundColor_IsPaused
                    : this.IsRunning ? this.BackgroundColor_IsRunning : this.BackgroundColor_IsNotRunning;

            this.BackgroundColor = color;

            this.icon.BackgroundColorNormal = color;
            this.icon.BackgroundColorDisabled = color;
        }
    }
}
