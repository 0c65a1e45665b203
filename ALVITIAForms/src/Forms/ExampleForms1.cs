using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// A sample form of the framework's input controls (text, multi-line text, check box and
    /// button), shown to demo users in a desktop window.
    /// </summary>
    public sealed class ExampleForms1 : ContentView
    {
        public ExampleForms1(IWindowContext window_context)
        {
            var text = new TextEditControl(window_context);
            var multiline = new TextEditMultilineControl(window_context) { HeightRequest = 120 };
            var check = new CheckBoxControl(window_context);
            var echo = new TextControl(window_context) { LineBreakMode = LineBreakMode.WordWrap };
            var button = new TextButton(window_context)
            {
                Text = "Show",
                ClickedCommand = new Command(() => echo.Text = $"{text.Text} / {multiline.Text} / {check.Checked}"),
            };

            var grid = new Grid { Padding = 20, RowSpacing = 8, ColumnSpacing = 10 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(160) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.Children.Add(new TextControl(window_context) { Text = "Text" }, 0, 0);
            grid.Children.Add(text, 1, 0);
            grid.Children.Add(new TextControl(window_context) { Text = "Multi-line text" }, 0, 1);
            grid.Children.Add(multiline, 1, 1);
            grid.Children.Add(new TextControl(window_context) { Text = "Check box" }, 0, 2);
            grid.Children.Add(check, 1, 2);
            grid.Children.Add(button, 1, 3);
            grid.Children.Add(echo, 0, 2, 4, 5);
            Content = grid;
        }
    }
}
