/*
 * Grid that shows a list of text pairs as label/value rows. The first text appears bold in column
 * 0 and the second in column 1, both one point below the default font size. Setting Data rebuilds
 * all children, rows and columns, so the fixed-size properties take effect only at the next Data
 * assignment.
 */
using System.Collections.Immutable;

using ALVITIA.Forms;

using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class TwoColumnTextControlGrid : Grid
    {
        //
        // MARK: - Private Variables

        private readonly IWindowContext          _window_context;
        private          ImmutableArray<(string, string)> _data ;

        public double? FixedCellWidth1 { get; set; }
        public double? FixedCellWidth2 { get; set; }
        public double? FixedCellHeight { get; set; }


        //
        // MARK: - Constructor

        public TwoColumnTextControlGrid(IWindowContext window_context) => _window_context = window_context;



        /// <summary>Gets or sets the texts.</summary>
        public ImmutableArray<(string first, string second)> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                _initialize();
            }
        }


        private void _initialize()
        {
            // Old children are cleared before rebuilding, so assigning Data twice doesn't stack
            // controls.
            this.Children.Clear();

            this.VerticalOptions   = LayoutOptions.Fill;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;

            this.RowDefinitions = new RowDefinitionCollection();
            foreach (var _ in _data)
            {
                // One row per pair; without FixedCellHeight each row sizes to its tallest text.
                this.RowDefinitions.Add(new RowDefinition { Height = FixedCellHeight is {} height ? new GridLength(height) : GridLength.Auto });
            }

            // Without fixed widths, the first column fits its widest label and the second takes
            // all remaining width as a star column.
            this.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = FixedCellWidth1 is {} width1 ? new GridLength(width1) : GridLength.Auto },
                new ColumnDefinition { Width = FixedCellWidth2 is {} width2 ? new GridLength(width2) : new GridLength(1, GridUnitType.Star) }
            };

            int row = 0;
            foreach (var (first_text, second_text) in _data)
            {
                this.Children.Add(new TextControl(_window_context)
                {
                    Text       = first_text,
                    FontAttributes = FontAttributes.Bold,
                    FontSize       = AppStyle.DefaultFontSize - 1,
                }, 0, row);

                this.Children.Add(new TextControl(_window_context)
                {
                    Text       = second_text,
                    FontSize = AppStyle.DefaultFontSize - 1,
                }, 1, row);

                // The row index keeps each pair's two controls on the same row, matching the row
                // definitions added above.
                ++row;
            }

        }



        /// <summary>
        /// A zero from XAML clears the fixed size and returns to automatic sizing; the next two
        /// setters follow the same rule.
        /// </summary>
        public void SetFixedCellWidth1FromXaml(double value)
            => FixedCellWidth1 = value == 0 ? (double?)null : value;

        public void SetFixedCellWidth2FromXaml(double value)
            => FixedCellWidth2 = value == 0 ? (double?)null : value;

        public void SetFixedCellHeightFromXaml(double value)
            => FixedCellHeight = value == 0 ? (double?)null : value;
    }

}
