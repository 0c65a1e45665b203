using ALVITIA.Forms;
using ALVITIA.Framework;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// The grid of a request's or a ticket's list cell: title in bold, status and creation time,
    /// the shop and the description; rows 4 to 13 are left to the cell's extra fields.
    /// </summary>
    public sealed class IssueEntryCellGrid : Grid
    {
        private readonly TextControl _title;
        private readonly TextControl _status;
        private readonly TextControl _time_created;
        private readonly TextControl _shop;
        private readonly TextControl _description;

        public IssueEntryCellGrid(IWindowContext window_context)
        {
            _title = new TextControl(window_context) { FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.WordWrap };
            _status = new TextControl(window_context);
            _time_created = new TextControl(window_context) { HorizontalTextAlignment = TextAlignment.End };
            _shop = new TextControl(window_context) { LineBreakMode = LineBreakMode.TailTruncation };
            _description = new TextControl(window_context) { LineBreakMode = LineBreakMode.WordWrap };

            Padding = new Thickness(10, 5);
            RowSpacing = 2;
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Children.Add(_title, 0, 3, 0, 1);
            Children.Add(_status, 0, 2, 1, 2);
            Children.Add(_time_created, 2, 1);
            Children.Add(_shop, 0, 3, 2, 3);
            Children.Add(_description, 0, 3, 3, 4);
            // The extra fields take rows 4 to 13 and the three columns: caption, then the value
            // over the other two. The rows fit their content, so rows of hidden fields take no
            // space.
            for (var row = 0; row < 14; row++)
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        }

        public void Show(string title, string status, string time_created, string shop, string description)
        {
            _title.Text = title;
            _status.Text = status;
            _time_created.Text = time_created;
            _shop.Text = shop;
            _description.Text = description;
        }
    }
}
