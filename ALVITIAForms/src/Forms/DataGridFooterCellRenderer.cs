/*
 * Draws footer cells with footer colours and decides which of the four border lines to draw. Empty
 * footer cells lose the lines they share with matching empty neighbours, so runs of blank footers
 * read as one area.
 */
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class DataGridFooterCellRenderer : DataGridCaptionCellRenderer<DataGridFooterCell>
    {
        public DataGridFooterCellRenderer(SkiaPlatform platform, DataGridFooterCell element) : base(platform, element)
        {
        }

        protected override Color _getTextColor()
        {
            return HardcodedStyles.ColorDataGridFooterForeground;
        }

        protected override Color _getBorderColor()
        {
            return HardcodedStyles.ColorDataGridFooterBorder;
        }

        /// <summary>
        /// These properties query the element on each access rather than caching, so they reflect
        /// the current neighbours at draw time.
        /// </summary>
        private DataGridCaptionCell _neighbor_top => Element.GetNeighborTop();
        private DataGridCaptionCell _neighbor_bottom => Element.GetNeighborBottom();
        private DataGridCaptionCell _neighbor_left => Element.GetNeighborLeft();
        private DataGridCaptionCell _neighbor_right => Element.GetNeighborRight();

        /// <summary>
        /// All four lines start on and are only removed. Top goes when a top neighbour exists and
        /// this cell is empty, and bottom goes when the bottom neighbour is empty. Left or right
        /// goes when this cell is empty and that neighbour's text is equal. For "", "", "5", the
        /// middle cell loses its left line but keeps its right one.
        /// </summary>
        protected override (bool left, bool top, bool right, bool bottom) _getBorderLocations()
        {
            bool calc_line_top = _neighbor_top != null && string.IsNullOrEmpty(Element.GetText());
            bool calc_line_bottom = _neighbor_bottom != null && string.IsNullOrEmpty(_neighbor_bottom.GetText());
            bool calc_line_left = _neighbor_left != null && string.IsNullOrEmpty(Element.GetText()) && _neighbor_left.GetText() == Element.GetText();
            bool calc_line_right = (_neighbor_right != null) && string.IsNullOrEmpty(Element.GetText()) && _neighbor_right.GetText() == Element.GetText();

            bool line_left = true;
            bool line_top = true;
            bool line_right = true;
            bool line_bottom = true;
            if (calc_line_top)
            {
                line_top = false;
            }
            if (calc_line_bottom)
            {
                line_bottom = false;
            }
            if (calc_line_left)
            {
                line_left = false;
            }
            if (calc_line_right)
            {
                line_right = false;
            }

            return (line_left, line_top, line_right, line_bottom);
        }
    }
}
