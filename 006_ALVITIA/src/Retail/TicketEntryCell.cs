using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a ticket: title in bold, status and creation time, the shop and the
    /// description, in a frame.
    /// </summary>
    public sealed class TicketEntryCell : TicketBaseEntryCell<Item>
    {
        private readonly TextControl _title;
        private readonly TextControl _status;
        private readonly TextControl _time_created;
        private readonly TextControl _shop;
        private readonly TextControl _description;

        public TicketEntryCell(IWindowContext window_context) : base(window_context)
        {
            _title = new TextControl(window_context) { FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.WordWrap };
            _status = new TextControl(window_context);
            _time_created = new TextControl(window_context) { HorizontalTextAlignment = TextAlignment.End };
            _shop = new TextControl(window_context) { LineBreakMode = LineBreakMode.TailTruncation };
            _description = new TextControl(window_context) { LineBreakMode = LineBreakMode.WordWrap };

            var grid = new Grid
            {
                Padding = new Thickness(10, 5),
                RowSpacing = 2,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };
            grid.Children.Add(_title, 0, 3, 0, 1);
            grid.Children.Add(_status, 0, 2, 1, 2);
            grid.Children.Add(_time_created, 2, 1);
            grid.Children.Add(_shop, 0, 3, 2, 3);
            grid.Children.Add(_description, 0, 3, 3, 4);
            // The extra fields take rows 4 to 13 and the three columns: caption, then the value
            // over the other two. The rows fit their content, so rows of hidden fields take no
            // space.
            for (var row = 0; row < 14; row++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Content = grid;
            _initializeAdditionalFields(0);
        }

        protected override void SetupCell()
        {
            var item = BindingContext;
            if (item?.Payload == null)
            {
                return;
            }
            _issue = item.Payload;
            _title.Text = _issue.ticket_issue_title;
            _status.Text = _issue.GetTicketStatus()?.ticket_status_title ?? string.Empty;
            _time_created.Text = _formatTime(_issue.ticket_issue_time_created);
            _shop.Text = _issue.GetShop()?.DisplayNameLong ?? string.Empty;
            _description.Text = _issue.ticket_issue_description;
            _updateAdditionalFields(item, _issue, _issue.GetTicketStatus());
        }
    }
}
