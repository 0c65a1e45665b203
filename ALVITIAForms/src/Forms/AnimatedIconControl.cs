/*
 * Fades the icon's opacity up and down in a repeating loop while it has a parent and is both
 * visible and enabled, and holds it at OpacityMax otherwise. Overrides for property changes and
 * parent changes both call UpdateAnimation, which compares the wanted state with
 * _animation_is_running to start or cancel the animation. That flag also drives the animation's
 * repeat callback, so clearing it ends the loop.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class AnimatedIconControl : IconControl
	{
		bool _animation_is_running;

		public double OpacityMax { get; set; } = 1.0;
		public AnimatedIconControl(IWindowContext window_context) : base(window_context)
		{
		}
		public double OpacityMin { get; set; } = 0.0;

		protected override void OnPropertyChanged([CallerMemberName] string property_name = null)
		{
			base.OnPropertyChanged(property_name);
			if (property_name == nameof(IsVisible) || property_name == nameof(IsEnabled))
			{
				UpdateAnimation();
			}
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
			UpdateAnimation();
		}

		void UpdateAnimation()
		{
			// Only a control that is attached, visible and enabled animates; losing any one of the
			// three stops the animation.
			var should_animate = Parent != null && IsVisible && IsEnabled;
			if (!should_animate && _animation_is_running)
			{
				// stop animation
				_animation_is_running = false;
				this.CancelAnimations();

				// set opacity
				Opacity = OpacityMax;
			}
			else if (should_animate && !_animation_is_running)
			{
				Action<double> callbackValue = (v) =>
				{
					// With the default bounds of 1 and 0: v = -1 gives 1, v = -0.5 gives 0.5, v =
					// 0 gives 0, v = 1 gives 1 again. One pass therefore fades out and back in.
					Opacity = OpacityMin + Math.Abs(v) * (OpacityMax-OpacityMin);
				};

				var animation = new Animation(callbackValue, -1 /*start*/ , 1 /*end*/, Easing.Linear);
				_animation_is_running = true;
				// The repeat callback returns the flag, so the loop keeps running until
				// UpdateAnimation clears it. The name includes Id so that each control's animation
				// is separate.
				animation.Commit(this, "AnimatedIconControl" + Id.ToString(), 500, 250, null, null, () => _animation_is_running);
			}

			// Runs even when no animation was running, so a control that was never animated still
			// shows at full opacity.
			if (!should_animate)
			{
				Opacity = OpacityMax;
			}
		}

	}
}
