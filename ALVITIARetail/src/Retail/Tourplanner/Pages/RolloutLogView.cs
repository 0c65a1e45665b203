/*
 * Provides a tab content view with one star-sized grid cell and no children. It takes part in the
 * desktop tab protocol, but showing or hiding its tab triggers nothing.
 */
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail.Tourplanner.Pages
{
	public sealed class RolloutLogView : RolloutBaseView, IDesktopTabContentControl
	{
		public RolloutLogView(IWindowContext window_context, TourplannerContext context) : base(window_context, context)
		{
			this.RowDefinitions.Add(new Xamarin.Forms.RowDefinition() { Height = new Xamarin.Forms.GridLength(1.0, Xamarin.Forms.GridUnitType.Star) });
			this.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition() { Width = new Xamarin.Forms.GridLength(5.0, Xamarin.Forms.GridUnitType.Star) });
		}

		#region IDesktopTabContentControl

		/// <summary>
		/// Explicit implementations keep these callbacks off the class's public members, and both
		/// bodies are empty.
		/// </summary>
		void IDesktopTabContentControl.SendTabShown(DesktopTabItem item, DesktopTabControl tabcontrol)
		{
		}

		void IDesktopTabContentControl.SendTabHidden(DesktopTabItem item, DesktopTabControl tabcontrol)
		{
		}

		#endregion
	}
}
