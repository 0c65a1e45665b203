/*
 * Lays out a horizontal menu bar: top-level items run left to right at a fixed height, and each
 * item's submenu is anchored just below it. The styling methods return fixed colours whatever the
 * state. Hiding everything leaves only the top-level items shown.
 */
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public class DesktopMenuBarLayout : DesktopMenuBaseLayout, IStyledControl
    {
        /// <summary>
        /// Two more than an item's height, leaving a one-unit margin above and below each item.
        /// </summary>
        public static readonly int HEIGHT_MENU_BAR = DesktopMenuItemControl.HEIGHT_MENU_ITEM + 2;
        
        public DesktopMenuBarLayout()
        {
            HeightRequest = HEIGHT_MENU_BAR;
        }

        public Color GetBackgroundColor(ControlInteractionState state)
        {
            return HardcodedStyles.DesktopMenuItemNormalBackground;
        }

        public Color GetBorderColor(ControlInteractionState state)
        {
            return Color.Default;
        }

        public Color GetTextColor(ControlInteractionState state)
        {
            return Color.Default;
        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var pos = 0.0;
            
            foreach (var item in Items)
            {
                var child = item.View as View;
                if (child == null)
                    continue;
                // Slot width is the item's measured width plus 20. For example, 60 gives an 80
                // slot: the button is 78 wide at pos+1, and the next slot starts 84 further on, a
                // gap of 4.
                var w = child.Measure(300.0, 20.0).Request.Width + 20.0;
                
                child.Layout(new Rectangle(x + 1 + pos, y + 1, w - 2, height - 2));
                // A submenu opens at the item's left edge, one unit below the bar.
                item.LayoutSubitems(new Point(x + pos, y + height + 1));

                pos += w + 4;
            }
        }

        /// <summary>
        /// Always asks for 500 wide, ignoring the constraints.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(500, HeightRequest));
        }
        
        protected override void _hideAllItems()
        {
            SetVisibility(i => i.Level == 1);
        }
    }
}
