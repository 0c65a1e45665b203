/*
 * A box view that records the style id of its tab.
 */
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public class TabMarkerControl : BoxView
	{
		public string AssociatedTabStyleId { get; set; }
	}
}
