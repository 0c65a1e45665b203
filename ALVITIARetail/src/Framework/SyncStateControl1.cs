/*
 * Renders the green all-synced banner: a 48-unit-high tile with a mood icon on the left and one
 * bold, word-wrapped white line of translated text filling the rest. Each base Update runs
 * _update, which sets the colors, the icon and the text and then recolors. A tap calls
 * SetIsVisibleScoped with the given key and True instead of navigating.
 */
using Xamarin.Forms;

using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;

using static AssetsSyvonex;

using static ALVITIA.StringExtensions;

namespace ALVITIA.Framework
{
	public sealed class SyncStateControl1 : SyncStateControlBase
	{
		readonly TextControl _text1;

		public SyncStateControl1(IWindowContext window_context)
		: base(window_context, 48)
		{
			_text1 = new TextControl(window_context)
			{
				FontSize = AppStyle.DefaultFontSize + 4f,
				LineBreakMode = LineBreakMode.WordWrap,
				FontAttributes = FontAttributes.Bold,
				TextColorNormal = Color.White,
			};
			Children.Add(_text1);
		}

		protected override void _update(QueueState queue_state)
		{
			// The pressed shade is the lighter tint; _updateColors picks between the two from the
			// current press state.
			BackgroundColorNormal = Color.FromHex("#5cb85c");
			BackgroundColorPressed = Color.FromHex("#85ca85");

			_icon.FontIcon = FONT_ICON_MOOD_WHITE;

			_text1.Text = _formatText(queue_state, "#sync status control text everything synced");

			_updateColors();
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			_icon.Layout (new Rectangle (x, y, 48, height));
			// The box is inset 2 units on each side within the area right of the 48-unit icon
			// strip; for example, a width of 300 gives a box 248 wide starting at x+50.
			_boxview.Layout (new Rectangle (x + 48 + 2, y + 2, width - 48 - 2 - 2, height - 2 - 2));

			// The text starts 10 units past the icon strip and spans the full height, so wrapped
			// lines stay inside the 48-unit tile.
			_text1.Layout (new Rectangle (x + 48 + 10, y, width - 48 - 10, height));
		}

		protected override void SendClicked ()
		{
			this.SetIsVisibleScoped ("SyncStateControlExtensions", NullableBool.True);
		}

		/// <summary>
		/// Returning false stops added children from invalidating the layout, since the base
		/// OnMeasure fixes the size anyway.
		/// </summary>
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
