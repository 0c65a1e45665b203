/*
 * Provides a toggle button for passenger records. Each click flips IsRunning, switches the layout
 * between detailed and minimal mode, and opens the carsharing create page. The time loop fills the
 * subtitle with the passenger from the loaded record.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Framework;

namespace ALVITIA.Retail
{
    public class TimeRecordButton_Carsharing : TimeRecordToggleButton
    {
        /// <summary>
        /// Override the base class colours for the four running and pressed combinations.
        /// </summary>
        protected override Color BackgroundColor_IsRunning => Color.FromHex("#9C27B0");
        protected override Color BackgroundColor_IsRunningPressed => Color.FromHex("#7B1FA2");
        protected override Color BackgroundColor_IsNotRunning => Color.FromHex("#673AB7");
        protected override Color BackgroundColor_IsNotRunningPressed => Color.FromHex("#512DA8");

        //--------

        public TimeRecordButton_Carsharing(IWindowContext window_context) : base(window_context)
        {
            // Called before any parts are added, so the layout mode and colours are right from the
            // start.
            UpdateState();

            // layout
            {
                icon.FontIcon = AssetsSyvonex.FONT_ICON_GROUP_WHITE;
                layout.Children.Add(icon);

                title.Text = "#passenger".Translate();
                layout.Children.Add(title);

                layout.Children.Add(subtitle);
            }
        }

        protected override void OnClicked()
        {
            IsRunning = !IsRunning;
            Log.Debug("Carsharing IsRunning: {0}", IsRunning);
            UpdateState();

            _window_context.GetNavigation().NavigateTo(new TimeRecordPage_Carsharing(_window_context, EditPageMode.CREATE), NavigationFlags.NONE);
        }

        protected override void UpdateState()
        {
            // Only Detailed mode places the subtitle; ForceLayout runs LayoutChildren again with
            // the new mode.
            layout.Mode = IsRunning ? TimeRecordButtonLayoutMode.Detailed : TimeRecordButtonLayoutMode.Minimal;
            layout.ForceLayout();

            base.UpdateState();
        }

        public async override Task OnTimeLoopAsync()
        {
            if (time_record != null)
            {
                var carsharing_user = time_record.GetCarsharingUser();
                title.Text = "#passenger".Translate();
                // The subtitle stays empty when the record has no passenger.
                subtitle.Text = carsharing_user?.Format(_wrapper, "", UserFormatType.LONG) ?? "";
            }
            else
            {
                title.Text = "#passenger".Translate();
                subtitle.Text = "";
            }
        }
    }
}
