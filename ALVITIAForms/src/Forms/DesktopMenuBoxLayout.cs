/*
 * Popup menu that stacks items vertically at the width of the widest item. Open and Close run the
 * commands that the context menu container installs on it. Hiding everything hides every item and
 * then closes the box.
 */
using System.Linq;

using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public class DesktopMenuBoxLayout : DesktopMenuBaseLayout, IStyledControl, IDesktopContextMenuController
    {
        public DesktopMenuBoxLayout()
        {
        }

        Command IDesktopContextMenuController.CustomViewOpenCommand { get; set; }
        Command IDesktopContextMenuController.CustomViewCloseCommand { get; set; }

        /// <summary>
        /// Returns true even when no open command is installed.
        /// </summary>
        public bool Open()
        {
            (this as IDesktopContextMenuController)?.CustomViewOpenCommand?.Execute(null);
            return true;
        }

        public void Close()
        {
            (this as IDesktopContextMenuController)?.CustomViewCloseCommand?.Execute(null);
        }

        public Color GetBackgroundColor(ControlInteractionState state)
        {
            return HardcodedStyles.DesktopMenuItemNormalBackground;
        }

        public Color GetBorderColor(ControlInteractionState state)
        {
            return HardcodedStyles.DesktopMenuLayoutNormalBorder;
        }

        public Color GetTextColor(ControlInteractionState state)
        {
            return Color.Default;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Items.Count == 0)
                return;
            
            // All items share the widest measured width, taken at 300×20. Items without a view
            // count as 0.
            var w = Items.Max(i => ((View) i.View)?.Measure(300.0, 20.0).Request.Width ?? 0.0);
            var pos = 0.0;
            
            foreach (var item in Items)
            {
                var child = item.View as View;
                if (child == null)
                    continue;
                // Row height comes from HeightRequest, not from measuring.
                var h = child.HeightRequest;
                child.Layout(new Rectangle(x + 1, y + 1 + pos, w - 2, h));

                pos += h + 1;

                // The submenu starts to the right of the box. Because pos has already advanced, it
                // starts one unit below this item's row: a first item with height 24 occupies y+1
                // to y+25, and its submenu starts at y+26.
                item.LayoutSubitems(new Point(x + w + 1, y + 1 + pos));
            }
        }

        /// <summary>
        /// An empty box asks for 200×10. Otherwise it asks for the widest item plus 2, and for each
        /// item's height plus 1, summed, plus 2.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(
                new Size(
                    Items.Count == 0 ? 200.0 : 2.0 + Items.Max(c => ((View) c.View)?.Measure(widthConstraint, heightConstraint).Request.Width ?? 0.0),
                    Items.Count == 0 ? 10.0 : 2.0 + Items.Sum(c => c.View == null ? 0.0 : (c.View as View).HeightRequest + 1) ));
        }
        
        protected override void _hideAllItems()
        {
            SetVisibility(i => false);
            Close();
        }
    }
}
