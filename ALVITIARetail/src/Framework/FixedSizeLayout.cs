/*
 * Xamarin.Forms layout that reports its WidthRequest and HeightRequest as its size, whatever the
 * constraints. It places every child at the top-left corner with that same size, so children
 * overlap.
 */
using Xamarin.Forms;

namespace ALVITIA.Framework
{

    public class FixedSizeLayout : Layout<View>
    {
        public FixedSizeLayout() { }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (View child in this.Children)
            {
                // Define the child's fixed size and position
                var childBounds = new Rectangle(0, 0, WidthRequest, HeightRequest);
                // The x and y passed in are ignored, so padding has no effect on placement.
                child.Layout(childBounds);
            }
        }


        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(WidthRequest, HeightRequest));
        }
    }

}
