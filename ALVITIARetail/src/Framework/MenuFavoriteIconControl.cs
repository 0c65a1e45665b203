/*
 * Star button beside a side menu entry that toggles whether the entry's item is a favorite. The
 * star's colour comes from IMenuFavoriteService when the button is built. A click reads the
 * current state from the service again, stores the flipped value, updates the star and then asks
 * the window context to rebuild the menu.
 */
using System.Threading.Tasks;
using ALVITIA.Forms;
using Xamarin.Forms;
using MenuItem = ALVITIA.Forms.MenuItem;

namespace ALVITIA.Framework
{
    public sealed class MenuFavoriteIconControl : IconButton
    {
        public MenuFavoriteIconControl(IWindowContext window_context, MenuItem item) : base(window_context, true)
        {
            _item = item;
            base.SizeRequest = 20;
            base.FontSize = 20;
            base.Transparency = ALVITIA.Forms.Properties.ControlTransparency.Opaque;
            FontIcon = base.Wrapper.Get<IMenuFavoriteService>().IsFavorite(item) ? AssetsSyvonex.FONT_ICON_STAR_YELLOW : AssetsSyvonex.FONT_ICON_STAR_GREY;
            base.ClickedCommand = new Command(async () => await _handleOnStarClicked());

            base.StyleId = $"{nameof(MenuFavoriteIconControl)}_{item.PageType.ToString()}";
        }

        private async Task _handleOnStarClicked()
        {
            Log.Debug($"OnStarClicked: {_item}");

            // The state is read back from the service rather than from the icon, so the toggle
            // follows the stored value.
            var newValue = base.Wrapper.Get<IMenuFavoriteService>().IsFavorite(_item);
            newValue = !newValue;
            base.Wrapper.Get<IMenuFavoriteService>().SetFavorite(_item, newValue);

            FontIcon = newValue ? AssetsSyvonex.FONT_ICON_STAR_YELLOW : AssetsSyvonex.FONT_ICON_STAR_GREY;

            // reload menu
            await _window_context.ForceUpdateMenuAsync();
        }

        private readonly MenuItem _item;
    }
}
