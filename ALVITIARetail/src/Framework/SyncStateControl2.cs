/*
 * Renders the banner shown while data waits to be synced: a 96-unit tile whose color, icon and
 * headline switch from orange to red when the queue looks stuck. _update works out a red flag from
 * the QueueState, writes the headline through the base _formatText and fills two count/label rows.
 * LayoutChildren places the headline above those rows, to the right of a 56-unit icon strip. A tap
 * opens the sync page.
 */
using Xamarin.Forms;

using Newtonsoft.Json;

using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;

using static AssetsSyvonex;

using static ALVITIA.StringExtensions;

namespace ALVITIA.Framework
{
	public sealed class SyncStateControl2 : SyncStateControlBase
	{
		readonly TextControl _text1;
		readonly TextControl _text2a;
		readonly TextControl _text2b;
		readonly TextControl _text3a;
		readonly TextControl _text3b;
		readonly TextControl _text4a;
		readonly TextControl _text4b;

		public SyncStateControl2(IWindowContext window_context)
		: base(window_context, 96)
		{
			// This headline is larger, bold and wrapping, while the rows below are single-line,
			// with bold counts and regular-weight labels.
			_text1 = new TextControl(window_context)
			{
				FontSize = AppStyle.DefaultFontSize + 4f,
				LineBreakMode = LineBreakMode.WordWrap,
				FontAttributes = FontAttributes.Bold,
				TextColorNormal = Color.White,
			};

			_text2a = new TextControl(window_context)
			{
				FontSize = AppStyle.DefaultFontSize,
				LineBreakMode = LineBreakMode.NoWrap,
				FontAttributes = FontAttributes.Bold,
				TextColorNormal = Color.White,
			};

			_text2b = new TextControl(window_context)
			{
				FontSize = AppStyle.DefaultFontSize,
				LineBreakMode = LineBreakMode.NoWrap,
				FontAttributes = FontAttributes.None,
				TextColorNormal = Color.White,
			};

			_text3a = new TextControl(window_context)
			{
				FontSize = AppStyle.DefaultFontSize,
				LineBreakMode = LineBreakMode.NoWrap,
				FontAttributes = FontAttributes.Bold,
				TextColorNormal = Color.White,
			};

			_text3b = new TextControl(window_context)
			{
				FontSize = AppStyle.DefaultFontSize,
				LineBreakMode = LineBreakMode.NoWrap,
				FontAttributes = FontAttributes.None,
				TextColorNormal = Color.White,
			};

			_text4a = new TextControl(window_context)
			{
				FontSize = AppStyle.DefaultFontSize,
				LineBreakMode = LineBreakMode.NoWrap,
				FontAttributes = FontAttributes.Bold,
				TextColorNormal = Color.White,
			};

			_text4b = new TextControl(window_context)
			{
				FontSize = AppStyle.DefaultFontSize,
				LineBreakMode = LineBreakMode.NoWrap,
				FontAttributes = FontAttributes.None,
				TextColorNormal = Color.White,
			};

			Children.Add(_text1);
			Children.Add(_text2a);
			Children.Add(_text2b);
			Children.Add(_text3a);
			Children.Add(_text3b);
			Children.Add(_text4a);
			Children.Add(_text4b);
		}

		protected override void _update(QueueState queue_state)
		{
			// TimestampOldestData marks the oldest queued item, and more than 12 hours of waiting
			// is enough on its own to turn the tile red.
			var longWaitingTime = (UnixTimestamp.Now - queue_state.TimestampOldestData).TotalHours > 12;
			// Files and shop assets share one limit: 30 rows, 20 files and 40 shop assets give 60
			// > 50, so tooManyEntries is true even though the rows are under 100.
			var tooManyEntries = queue_state.CountQueuedRows > 100 || queue_state.CountQueuedFiles + queue_state.CountQueuedShopAssets > 50;

			var red = longWaitingTime || tooManyEntries;

			// Red uses the danger shades, otherwise orange is used; both colors are set before
			// _updateColors so a pressed tile keeps its state's tint.
			BackgroundColorNormal = red ? Color.FromHex("#d9534f") : Color.FromHex("#ff8800");
			BackgroundColorPressed = red ? Color.FromHex("#e3827f") : Color.FromHex("#ffad4e");

			_icon.FontIcon = red ? FONT_ICON_MOOD_BAD_WHITE : FONT_ICON_WIFI_TETHERING_WHITE;

			_text1.Text = _formatText (queue_state, red ? "#sync status control text need sync red" : "#sync status control text need sync orange");
			// "{0:0}" prints the count with no decimal places.
			_text2a.Text = string.Format ("{0:0}", queue_state.CountQueuedRows);
			_text2b.Text = "#sync status control text queued rows".Translate();
			// This row shows files plus shop assets as one sum, the same total the red threshold
			// checks.
			_text3a.Text = string.Format ("{0:0}", queue_state.CountQueuedFiles + queue_state.CountQueuedShopAssets);
			_text3b.Text = "#sync status control text queued files".Translate();

			_updateColors ();
		}

		protected override void LayoutChildren (double x, double y, double width, double height)
		{
			// The layout puts a 32-unit headline over two 24-unit rows, using 80 of the 96-unit
			// fixed height; each count gets a 30-unit column and its label takes the rest of the
			// width.
			_icon.Layout (new Rectangle (x, y, 56, height));
			_boxview.Layout (new Rectangle (x + 56 + 2, y + 2, width - 56 - 2 - 2, height - 2 - 2));

			_text1.Layout (new Rectangle (x + 56 + 10, y, width - 56 - 10, 32));

			_text2a.Layout (new Rectangle (x + 56 + 10, y + 32, 30, 24));
			_text2b.Layout (new Rectangle (x + 56 + 10 + 30, y + 32, width - 56 - 10 - 30, 24));
			_text3a.Layout (new Rectangle (x + 56 + 10, y + 32 + 24, 30, 24));
			_text3b.Layout (new Rectangle (x + 56 + 10 + 30, y + 32 + 24, width - 56 - 10 - 30, 24));
		}

        protected override void SendClicked()
        {
			// Opens the sync page through this window's navigation rather than toggling anything
			// in place.
			_window_context.GetNavigation().NavigateTo(SyncPage.Get(_window_context));
		}

		protected override bool ShouldInvalidateOnChildAdded (View child)
		{
			return false;
		}

		protected override bool ShouldInvalidateOnChildRemoved (View child)
		{
			return false;
		}
	}
}
