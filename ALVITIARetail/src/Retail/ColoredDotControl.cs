/*
 * Shows one dot glyph whose Size setter drives font size, height and top margin together.
 */
using ALVITIA.Framework;
using CustomExtensions;
using ALVITIA.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public class ColoredDotControl : TextControl
    {
        public ColoredDotControl(IWindowContext window_context) : base(window_context)
        {
            this.VerticalTextAlignment = TextAlignment.Start;
            Text = "●";
        }
        public int Size
        {
            set
            {

                FontSize = value;
                HeightRequest = value;
                // Above 20 the top margin becomes 20 − value, pulling the dot up, e.g. Size 30
                // gives −10; at 20 or below it is 0.
                this.Margin = new Thickness(0, value>20?20-value:0, 0, 0);
            }
        }
    }
}
