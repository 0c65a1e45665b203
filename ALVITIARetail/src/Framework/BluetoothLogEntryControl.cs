/*
 * One row of the Bluetooth log: the entry's local time as HH:mm:ss in a fixed left column and its
 * user-friendly text in the remaining width, both word-wrapped. Entry is exposed so the log page
 * can compare row ids.
 */
using System;
using Xamarin.Forms;
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
	public sealed class BluetoothLogEntryControl : Layout<View>
	{
		private readonly IWindowContext _window_context;
		private readonly Wrapper _wrapper;

		private readonly BluetoothLogEntry _entry;
		public BluetoothLogEntry Entry => _entry;

		private readonly TextControl _text1;
		private readonly TextControl _text2;

		public BluetoothLogEntryControl(IWindowContext window_context, BluetoothLogEntry entry)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;
			_entry = entry;

			_text1 = new TextControl(window_context) {
				Text = entry.Timestamp.DateTime.ToLocalTime().ToString("HH:mm:ss"),
				LineBreakMode = LineBreakMode.WordWrap,
				VerticalTextAlignment = TextAlignment.Center,
			};

			_text2 = new TextControl(window_context) {
				Text = entry.FormatUserFriendly(),
				LineBreakMode = LineBreakMode.WordWrap,
				VerticalTextAlignment = TextAlignment.Center,
			};

			Children.Add(_text1);
			Children.Add(_text2);
		}

		/// <summary>
		/// For example, with width 500 the time gets 80 units and the text starts at x + 90 with
		/// width 410.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			_text1.Layout(new Rectangle(x, y, 80.0, height));
			_text2.Layout(new Rectangle(x + 80.0 + 10.0, y, width - 80.0 - 10.0, height));
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			// Always requests 500 by 32 whatever the constraints, so wrapped text does not
			// increase the requested height.
			return new SizeRequest(new Size(500.0, 32.0));
		}
	}
}
