/*
 * Provides an instant button that opens a new comment record page on each click. It has no
 * subtitle and no work in the time loop.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    public class TimeRecordButton_Comment : TimeRecordInstantButton
    {
        public TimeRecordButton_Comment(IWindowContext window_context) : base(window_context)
        {
            UpdateState();

            // layout
            {
                icon.FontIcon = AssetsSyvonex.FONT_ICON_MODE_EDIT_WHITE;
                layout.Children.Add(icon); 
                
                title.Text = "#comment".Translate();
                layout.Children.Add(title);
            }
        }

        public override void Load(TimeRecordModel time_record)
        {
            this.time_record = time_record;
            UpdateState();
        }

        protected override void OnClicked()
        {
            UpdateState();

            // Each click creates a fresh COMMENT record, replacing any record passed to Load, and
            // hands it to the page.
            time_record = TimeRecordModel.Create(_wrapper, TimeRecordType.COMMENT, ServerIdentifier.None);
            _window_context.GetNavigation().NavigateTo(new TimeRecordPage_Comment(_window_context, EditPageMode.CREATE, time_record), NavigationFlags.NONE);
        }

        public async override Task OnTimeLoopAsync()
        {
            // comment button is static - nothing to do
            await Task.CompletedTask;
        }
    }
}
