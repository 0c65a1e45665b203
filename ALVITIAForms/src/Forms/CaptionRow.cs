/*
 * Supplies footer and header renderers for data grid caption rows. Both hand construction to the
 * caption row base and differ only in the background color they return.
 */
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class DataGridFooterRowRenderer : DataGridCaptionRowRenderer
	{
		public DataGridFooterRowRenderer(SkiaPlatform platform, DataGridCaptionRow element) : base(platform, element)
		{
		}

		/// <summary>
		/// The footer color is a fixed style value and does not depend on the row element.
		/// </summary>
		protected override Color _getBackgroundColor()
		{
			return HardcodedStyles.ColorDataGridFooterBackground;
		}
	}

	public sealed class DataGridHeaderRowRenderer : DataGridCaptionRowRenderer
	{
		public DataGridHeaderRowRenderer(SkiaPlatform platform, DataGridCaptionRow element) : base(platform, element)
		{
		}

		protected override Color _getBackgroundColor()
		{
			return HardcodedStyles.ColorDataGridHeaderBackground;
		}
	}
}
