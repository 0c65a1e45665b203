/*
 * Places the children of one material row into three fixed horizontal slots, chosen by each
 * child's position in Children; any child after the third is never laid out.
 */
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	[Xamarin.Forms.Internals.Preserve(AllMembers = true)]
	public sealed class PostoolPortMaterialRow : Layout<View> 
	{
		public PostoolPortMaterialRow()
		{
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			int i = 0;
			foreach (var child in Children)
			{
				if (i == 0) child.Layout(new Rectangle(x, y, 40, height));
				// The middle slot takes what the two fixed slots and two 10-wide gaps leave: with
				// width 300 it starts at x+50 and is 300-40-10-48-10 = 192 wide.
				if (i == 1) child.Layout(new Rectangle(x+40+10, y, width-40-10-48-10, height)); // name
				if (i == 2) child.Layout(new Rectangle(x+width-48, y, 48, height)); // toggle
				i++;
			} 
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			return new SizeRequest(new Size(1000, HeightRequest));
		}

		protected override bool ShouldInvalidateOnChildAdded(View child)
		{
			return false;
		}

		protected override bool ShouldInvalidateOnChildRemoved(View child)
		{
			return false;
		}
	}
}
