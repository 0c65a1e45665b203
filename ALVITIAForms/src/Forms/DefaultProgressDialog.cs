/*
 * Shows a dialog with a centred message above a horizontal progress bar, laid out in a one-column
 * grid; the progress service builds it and passes each progress report to HandleProgress on the
 * main thread.
 */
using System;
using Xamarin.Forms;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Forms
{
	public sealed class DefaultProgressDialog: DialogControl
	{
        private readonly TextControl _text;
        private readonly ProgressBar _progressbar;

        public DefaultProgressDialog(IWindowContext window_context,string title,string message): base(window_context, title)
        {
            _text = new TextControl(window_context) { Text = message ?? string.Empty, FontSize = AppStyleBase.DefaultFontSize + 2, HorizontalTextAlignment = TextAlignment.Center };
            // The bar sits in the 36-unit top row and the message in the 24-unit row below, even
            // though the text is added to the grid first.
            Grid.SetRow(_text, 1);

            _progressbar = new ProgressBar() { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(_progressbar, 0);
            DialogPlacement = DialogPlacement.Left | DialogPlacement.Right;

            var grid = new Grid()
            {
                RowSpacing = 10,
                ColumnSpacing = 10,
                Padding = 10,
                ColumnDefinitions = { new ColumnDefinition() { Width = new GridLength(1,GridUnitType.Star)} },
                RowDefinitions = {
                    new RowDefinition() { Height = new GridLength(36, GridUnitType.Absolute) },
                    new RowDefinition() { Height = new GridLength(24, GridUnitType.Absolute) }
                }
            };
            grid.Children.Add(_text);
            grid.Children.Add(_progressbar);
            Content = grid;
        }

        /// <summary>
        /// Sets the bar to Progress.percent, which is i divided by n, so i=3 and n=4 give 0.75;
        /// when n is 0 or less the bar shows full at 1.
        /// </summary>
        internal void HandleProgress(Progress p)
        {
            _progressbar.Progress = p.percent;
        }
    }
}
