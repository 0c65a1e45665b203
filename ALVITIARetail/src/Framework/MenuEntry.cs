/*
 * One fixed-height row button in the side menu, with an icon and text styled from AppStyle. A
 * click is passed on to the EntryTapped handler, which SideMenuView uses to send the tap to its
 * menu item.
 */
using System;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class MenuEntry : IconTextButton
    {
        public MenuEntry(IWindowContext window_context) : base(window_context)
        {
            base.HorizontalOptions = LayoutOptions.FillAndExpand;
            base.VerticalOptions = LayoutOptions.Fill;
            // SideMenuView reads HeightRequest as the row height when it stacks rows, so this
            // value sets the row spacing.
            base.HeightRequest = 32;
            base.Transparency = ControlTransparency.Opaque;

            base.IconControl.FontSize = 24;
            TextControl.FontSize = 14;

            Clicked += (sender, e) => { EntryTapped?.Invoke(sender, e); };

            BackgroundColorNormal = AppStyle.PageBackgroundColor;
            TextControl.TextColorNormal = AppStyle.TextColor;
        }

        public double ImageOpacity
        {
            get => IconControl.Opacity;
            set => IconControl.Opacity = value;
        }

        public EventHandler EntryTapped;
    }
}
