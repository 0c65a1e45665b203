using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of an app notification: title in bold, the message below, the start time beside the title.
    /// </summary>
    public sealed class AppNotificationItemLayout : ItemLayout<AppNotificationModel>
    {
        public AppNotificationItemLayout(IWindowContext window_context) : base(window_context, false)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = row.app_notification_title; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddText(0, 2, (it, o, row) => { o.Text = row.app_notification_time_start.FormatLocal(); });
            _builder.AddText(1, 0, 1, 3, (it, o, row) => { o.Text = row.app_notification_message; }, only_if_not_empty: true);
        }
    }
}
