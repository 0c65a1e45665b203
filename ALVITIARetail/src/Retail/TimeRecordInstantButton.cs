/*
 * Base for one-shot tiles: a single pair of background colours, the darker one while pressed,
 * applied to both the tile and its icon.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail {
    public abstract class TimeRecordInstantButton : TimeRecordButton {
        protected virtual Color BackgroundColor_IsNotRunning => Color.FromHex( "#2196F3" );
        protected virtual Color BackgroundColor_IsNotRunningPressed => Color.FromHex( "#1976D2" );

        protected TimeRecordInstantButton( IWindowContext window_context ) : base( window_context ) {
        }

        protected override void UpdateState() {
            // The icon's normal and disabled colours follow the tile, so the icon blends into the
            // background in every state.
            var color = this.IsPressed ? BackgroundColor_IsNotRunningPressed : BackgroundColor_IsNotRunning;
            this.BackgroundColor = color;

            this.icon.BackgroundColorNormal = color;
            this.icon.BackgroundColorDisabled = color;
        }
    }
}
