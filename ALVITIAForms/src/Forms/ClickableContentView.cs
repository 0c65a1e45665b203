/*
 * Content view whose subclasses must handle touch-effect cancel, press and release events, each
 * given the touch point.
 */
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public abstract class ClickableContentView : ContentView , ITouchEffectEvents
	{
		protected ClickableContentView()
		{
		}

		public abstract bool SendCanceled(Point p);
		public abstract bool SendPressed(Point p);
		public abstract bool SendReleased(Point p);
	}
}
