/*
 * Shows a DayTimeData as read-only text lines in a grid, or a single fallback text when no data is
 * set. Setting Data or AlternativeText rebuilds every child from both current values, so the
 * result depends only on the latest values and not on the order they were set.
 */
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class DayTimeRenderControl : Grid
    {
        private readonly ALVITIA.Forms.IWindowContext _window_context;
        private DayTimeData? _data;
        private string? _text;

        public DayTimeRenderControl(ALVITIA.Forms.IWindowContext window_context)
        {
            _window_context = window_context;
        }

        public DayTimeData Data
        {
            get => _data;
            set
            {
                _data = value;
                _initialize();
            }
        }

        public string? AlternativeText
        {
            get => _text;
            set
            {
                _text = value;
                _initialize();
            }
        }

        private void _initialize()
        {
            var wrapper = _window_context.Wrapper;
            Children.Clear();
            VerticalOptions = LayoutOptions.Fill;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            // Data takes precedence; AlternativeText is shown only when Data is null.
            if (Data != null)
            {
                var lines = Data.FormatByWeekday(wrapper.GetLanguage());
                RowDefinitions = new RowDefinitionCollection();
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                };
                var y = 0;
                // Each day's label goes in column 0 on the row of its first time, and each time
                // gets its own row in column 1; for times a and b the rows read "day:" "a," and
                // then "b", with no comma on the last entry.
                foreach (var (day, times) in lines)
                {
                    Children.Add(new Forms.TextControl(_window_context) { Text = day + ":", LineBreakMode = LineBreakMode.NoWrap }, 0, y);
                    var i = 0;
                    foreach (var time in times)
                    {
                        Children.Add(new Forms.TextControl(_window_context) { Text = time + (i + 1 == times.Length ? "" : ","), LineBreakMode = LineBreakMode.NoWrap }, 1, y);
                        y++;
                        i++;
                    }
                }
            }
            else
            {
                RowDefinitions = new RowDefinitionCollection();
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                };
                // A null AlternativeText shows as an empty line instead of leaving the grid empty.
                Children.Add(new Forms.TextControl(_window_context) { Text = AlternativeText ?? string.Empty, LineBreakMode = LineBreakMode.NoWrap }, 0, 0);
            }
        }
    }
}
