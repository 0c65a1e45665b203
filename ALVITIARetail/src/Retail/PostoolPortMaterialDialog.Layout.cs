/*
 * Arranges the port material dialog. The scroll view fills all but the bottom 42 units, and a
 * TextButton is pinned to the bottom right, 32 high and half the width capped at 200, so a width
 * of 300 gives a 150-wide button. Children of other types are not laid out.
 */
using System;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
	[Xamarin.Forms.Internals.Preserve(AllMembers = true)]
	public sealed class PostoolPortMaterialDialogLayout : Layout<View> 
	{
		private readonly IWindowContext _window_context;
		private readonly Wrapper  _wrapper;

		public PostoolPortMaterialDialogLayout(IWindowContext window_context)
		{
			_window_context = window_context;
			_wrapper  = ((IBaseWindowHandle) window_context).Wrapper;
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			foreach (var child in Children)
			{
				if (child is ScrollView)
				{
					child.Layout(new Rectangle(x, y, width, height-42));
				}
				else if (child is TextButton)
				{
					double buttonWidth = Math.Min(width/2, 200);
					child.Layout(new Rectangle(x+width-buttonWidth, y + height-32, buttonWidth, 32.0));
				}
			} 
		}
	}
}
