/*
 * Renderer for filter cells that have no filter: it draws no content of its own and only supplies
 * the filter-row text and border colours to its base class.
 */
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class DataGridFilterCellNoneRenderer : DataGridCaptionCellRenderer<DataGridFilterCell>
	{
		public DataGridFilterCellNoneRenderer(SkiaPlatform platform, DataGridFilterCell element) : base(platform, element)
		{
		}


		protected override Color _getTextColor()
		{
			return HardcodedStyles.ColorDataGridFilterForeground;
		}
		protected override Color _getBorderColor()
		{
			return HardcodedStyles.ColorDataGridFilterBorder;
		}
		protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
		{
		}
	}
}
