/*
 * Renders a grouped-list section header for a TicketCeListHeader as one text control, by
 * overriding three hooks of GroupedHeaderLayout: one creates the control, one tints it, and one
 * sets a translated title from the bound header's status type.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Framework;
using Xamarin.Essentials;
using Xamarin.Forms;
using System;

namespace ALVITIA.Retail
{
	public class TicketCeListHeaderCell : GroupedHeaderLayout<TicketCeListHeader>
	{
		protected TextControl _title;

		public TicketCeListHeaderCell(IWindowContext window_context)
		  : base(window_context)
		{ }

		protected override View _createContent()
		{
			View ret_val;

			ret_val = _title = new TextControl(_window_context)
			{
				FontSize = 16,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 24,
				Margin = new Thickness(5, 3)
			};

			return _title;
		}

		protected override void _applyColors(Color background, Color foreground)
		{
			base._applyColors(background, foreground);
			// _title is only assigned in _createContent, so that must have run before this.
			_title.TextColorNormal = foreground;
		}

		protected override void _handleBindingContextChanged(object binding_context)
		{
			// Any other binding context leaves the previous title text in place.
			if(binding_context is HeaderItem<TicketCeListHeader> item)
			{
				// A status whose name prints as "Open" gives the key "#ticket_ce status type
				// open", which is then passed to Translate.
				_title.Text = $"#ticket_ce status type {item.Payload.StatusType.ToString().ToLower()}".Translate();
			}
		}
	}
}
