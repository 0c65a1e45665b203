/*
 * A view with no content of its own that can sit in a menu as an item, holding only the Item link
 * that Build sets.
 */
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public class DesktopMenuSeparatorControl : View, IDesktopMenuItemView
    {
        public DesktopMenuItem Item { get; set; }
        
        public DesktopMenuSeparatorControl()
        {
        }
    }
}
