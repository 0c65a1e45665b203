/*
 * A white framed box 56 units high with a grey border and 10-unit padding. It shows the caller's
 * text in black, word-wrapped, left-aligned and vertically centred.
 */
using Xamarin.Forms;
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
	public sealed class BluetoothNoDevicesFoundControl : FrameControl
	{
		public BluetoothNoDevicesFoundControl(IWindowContext window_context, string text) : base(window_context)
		{
			BorderColorType = FrameBorderColorType.ByState;
			HeightRequest = 56;
			Padding = new Thickness(10.0, 10.0, 10.0, 10.0);
			BorderColor = Color.FromHex("#969696");
			BackgroundColor = Color.White;
			Content = new TextControl(window_context) {
				Text = text,
				FontSize = AppStyle.DefaultFontSize,
				FontAttributes = FontAttributes.None,
				TextColorNormal = Color.FromHex("#000000"),
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start,
				LineBreakMode = LineBreakMode.WordWrap,
			};
		}
	}
}
