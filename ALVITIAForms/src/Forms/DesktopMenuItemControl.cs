/*
 * A menu entry button with a text label and an optional icon. Clicking it opens its submenu; if it
 * has no subitems, the whole menu is hidden instead. Colours are highlighted while the entry is
 * pressed, hovered, or has its submenu shown. Item must be set before a click or a colour query,
 * because those read it directly; Build sets it.
 */
using System;
using System.Linq;
using ALVITIA.Forms.Properties;

using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public class DesktopMenuItemControl : LayoutButton, IDesktopMenuItemView
    {
        /// <summary>
        /// Fixed row height. The menu bar's height is derived from it.
        /// </summary>
        public static readonly int HEIGHT_MENU_ITEM = 24;
        
        /// <summary>
        /// Style hook, applied in the constructor and by ApplyDefaultStyle. It starts as
        /// Events.Empty.
        /// </summary>
        public static Action<DesktopMenuItemControl> DefaultStyle = Events.Empty;
        public DesktopMenuItem Item { get; set; }
        
        public DesktopMenuItemControl (IWindowContext window_context, string text) : base (window_context)
		{
            FillControl = new TextControl(window_context)
            {
            	FontSize                = 12,
                Text                    = text,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment   = TextAlignment.Center
            };

            HeightRequest = HEIGHT_MENU_ITEM;
            Padding = new Thickness(5, 2);
            
            // Opens the path to this item and its submenu first. A leaf then hides everything: a
            // menu box hides all items and closes, and a menu bar falls back to its top-level
            // items.
            ClickedCommand = new AsyncCommand(async () =>
            {
                DesktopMenuBaseLayout.ShowSubItems(Item);

                if (Item.Items.Count == 0)
                    DesktopMenuBaseLayout.HideAllItems(Item);
            }) ;
            
            DefaultStyle(this);
        }
        
		public DesktopMenuItemControl (IWindowContext window_context, string text, FontIcon font_icon) : this (window_context, text)
		{
            LeftControl = new IconControl(window_context)
            {
			    FontIcon = font_icon
            };
		}

        protected override void ApplyDefaultStyle()
        {
            DefaultStyle(this);
        }

		public override Color GetBackgroundColor(ControlInteractionState state)
        {
            if (!IsEnabled)
            {
                return this.GetBackgroundColorDisabled();
            }
            
            if (state.IsMouseLeftDown)
            {
                return HardcodedStyles.DesktopMenuItemHighlightBackground;
            }

            if (state.IsHovering)
            {
                return HardcodedStyles.DesktopMenuItemHighlightBackground;
            }

            // Keeps a parent entry highlighted while one of its subitems is shown.
            var has_shown_subitem = Item.Items.Any(i => i.IsShown);

            if (has_shown_subitem)
            {
                return HardcodedStyles.DesktopMenuItemHighlightBackground;
            }

            return HardcodedStyles.DesktopMenuItemNormalBackground;
		}

		public override Color GetBorderColor(ControlInteractionState state)
        {
            if (state.IsMouseLeftDown)
            {
                return HardcodedStyles.DesktopMenuItemHighlightBorder;
            }

            if (state.IsHovering)
            {
                return HardcodedStyles.DesktopMenuItemHighlightBorder;
            }
			
			var has_shown_subitem = Item.Items.Any(i => i.IsShown);

            if (has_shown_subitem)
            {
                return HardcodedStyles.DesktopMenuItemHighlightBorder;
            }
			
			return HardcodedStyles.DesktopMenuItemNormalBorder;
		}
		
		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
		    var left_size = LeftControl  == null ? Size.Zero : LeftControl.Measure(widthConstraint, heightConstraint).Request;
		    var fill_size = FillControl.Measure(widthConstraint, heightConstraint).Request;

		    // The width adds the icon width plus 10, which is the horizontal padding of 5 on each
		    // side. The height is the text height only.
		    return new SizeRequest(new Size(fill_size.Width + left_size.Width + 10, fill_size.Height));
		}

		public override string ToString()
		{
			return $"[DesktopMenuItemControl: Text = {FillControl.GetText()}]";
		}
	}
}
