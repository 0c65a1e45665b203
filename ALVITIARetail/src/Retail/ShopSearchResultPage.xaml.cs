/*
 * Lays out a search bar in a 36-unit strip at the top of the page, with each other child given the
 * full area below it.
 */
using System.Linq.Expressions;

using Xamarin.Forms;

using ALVITIA.Framework;
using ALVITIA.Forms;

using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    public sealed class ShopSearchResultPageLayout : Layout<View>
    {
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var child in base.Children)
            {
                if (child is SearchBarControl)
                {
                    child.Layout(new Rectangle(x, y, width, 36));
                }
                else
                {
                    child.Layout(new Rectangle(x, y + 36, width, height - 36));
                }
            }
        }
    }
}
