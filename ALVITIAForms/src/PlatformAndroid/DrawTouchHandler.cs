/*
 * Translates Android touch events on a view into EmbeddedSkiaTouchEventArgs for a callback,
 * scaling each coordinate through a supplied function. Each pointer is reported by its pointer id,
 * so several fingers can be tracked at once. The view's Handled flag follows what the callback
 * sets in the arguments.
 */
using ALVITIA.Forms;
using ALVITIA.Skia;
using System;

namespace ALVITIA.PlatformAndroid
{
	internal class DrawTouchHandler
	{
		private Action<EmbeddedSkiaTouchEventArgs> _onTouchAction;
		private Func<float, float> _scalePixels;

		public DrawTouchHandler(Action<EmbeddedSkiaTouchEventArgs> onTouchAction, Func<float, float> scalePixels)
		{
			_onTouchAction = onTouchAction;
			_scalePixels = scalePixels;
		}

		public void SetEnabled(Android.Views.View view, bool enableTouchEvents)
		{
			if (view != null)
			{
				// Unsubscribing first keeps repeated enable calls from attaching the handler
				// twice.
				view.Touch -= OnTouch;
				if (enableTouchEvents)
				{
					view.Touch += OnTouch;
				}
			}
		}

		public void Detach(Android.Views.View view)
		{
			SetEnabled(view, false);
			// Clearing the delegates makes any later event return early and drops the references
			// to the renderer.
			_onTouchAction = null;
			_scalePixels = null;
		}

		private void OnTouch(object sender, Android.Views.View.TouchEventArgs e)
		{
			if (_onTouchAction == null || _scalePixels == null)
				return;
			var motionEvent = e.Event;
			// For down and up events the action index names the pointer that changed.
			int index = motionEvent.ActionIndex;
			int id = motionEvent.GetPointerId(index);
			DrawPoint point = new DrawPoint(_scalePixels(motionEvent.GetX(index)), _scalePixels(motionEvent.GetY(index)));
			switch (motionEvent.ActionMasked)
			{
				case Android.Views.MotionEventActions.Down:
				case Android.Views.MotionEventActions.PointerDown:
					{
						var args = new EmbeddedSkiaTouchEventArgs((long)id, DrawTouchAction.Pressed, point, true);
						_onTouchAction(args);
						e.Handled = args.Handled;
					}
					break;
				case Android.Views.MotionEventActions.Move:
					{
						// A move event carries every active pointer, so each one gets its own
						// Moved report, and the view counts as handled if any report was.
						int count = motionEvent.PointerCount;
						for (index = 0; index < count; index++)
						{
							id = motionEvent.GetPointerId(index);
							point = new DrawPoint(_scalePixels(motionEvent.GetX(index)), _scalePixels(motionEvent.GetY(index)));
							var args = new EmbeddedSkiaTouchEventArgs((long)id, DrawTouchAction.Moved, point, true);
							_onTouchAction(args);
							e.Handled = e.Handled || args.Handled;
						}
						break;
					}
				case Android.Views.MotionEventActions.Up:
				case Android.Views.MotionEventActions.PointerUp:
					{
						// Released and Cancelled pass false as the last argument, while Pressed
						// and Moved pass true.
						var args = new EmbeddedSkiaTouchEventArgs((long)id, DrawTouchAction.Released, point, false);
						_onTouchAction(args);
						e.Handled = args.Handled;
					}
					break;
				case Android.Views.MotionEventActions.Cancel:
					{
						var args = new EmbeddedSkiaTouchEventArgs((long)id, DrawTouchAction.Cancelled, point, false);
						_onTouchAction(args);
						e.Handled = args.Handled;
					}
					break;
			}
		}
	}
}
