/*
 * Wraps a list-cell view in a bordered frame only when an app setting and the view's attached
 * HasFrame flag both allow it. Wrap is the entry point: it reads the setting for each Wrapper,
 * caches the result after the first read, checks the flag, and then either returns the view
 * unchanged or builds a FrameCellControl around it. The frame styles itself, clears the child's
 * margin and padding, and forwards its binding context to the child.
 */
namespace ALVITIA.Forms
{
	public static class FrameCellControlExtensions
	{
		/// <summary>
		/// This is an attached property with a default of false, so views opt in by calling
		/// SetHasFrame(true).
		/// </summary>
		public static readonly Xamarin.Forms.BindableProperty HasFrameProperty = Xamarin.Forms.BindableProperty.Create("HasFrame", typeof(bool), typeof(ALVITIA.Forms.FrameCellControl), false, Xamarin.Forms.BindingMode.OneWay);

		public static bool GetHasFrame(Xamarin.Forms.View view)
		{
			return (bool)view.GetValue(HasFrameProperty);
		}

		public static void SetHasFrame(this Xamarin.Forms.View view, bool value)
		{
			view.SetValue(HasFrameProperty, value);
		}
	}

	public class FrameCellControl : Xamarin.Forms.Frame
	{
		protected readonly IWindowContext _window_context;

		protected readonly Wrapper _wrapper;

		public FrameCellControl(IWindowContext window_context, Xamarin.Forms.View view)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;

			// All three platform branches set the same values; other platforms keep the Frame
			// defaults.
			if (global::Platform.IsIos())
			{
				HasShadow = false;
				CornerRadius = 4;
				BorderColor = Xamarin.Forms.Color.FromHex("#e0e0e0");
				BackgroundColor = Xamarin.Forms.Color.White;
			}

			if (global::Platform.IsAndroid())
			{
				HasShadow = false;
				CornerRadius = 4;
				BorderColor = Xamarin.Forms.Color.FromHex("#e0e0e0");
				BackgroundColor = Xamarin.Forms.Color.White;
			}

			if (global::Platform.IsUwp())
			{
				HasShadow = false;
				CornerRadius = 4;
				BorderColor = Xamarin.Forms.Color.FromHex("#e0e0e0");
				BackgroundColor = Xamarin.Forms.Color.White;
			}

			Padding = new Xamarin.Forms.Thickness(10);
			// A half spacing above and below gives two stacked cells one full spacing between
			// them.
			Margin = new Xamarin.Forms.Thickness(0d, AppStyleBase.CellHalfSpacing, 0d, AppStyleBase.CellHalfSpacing);
			// The child's margin and layout padding are cleared so that the frame's 10-unit
			// padding alone sets the inset.
			view.Margin = new Xamarin.Forms.Thickness(0d);
			if (view is Xamarin.Forms.Layout l)
			{
				l.Padding = new Xamarin.Forms.Thickness(0);
			}

			Content = view;
		}

		protected override Xamarin.Forms.SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			var content = Content;
			// The size comes from the content alone and ignores the frame's padding; with no
			// content the request is 10×10.
			return new Xamarin.Forms.SizeRequest(content?.Measure(widthConstraint, heightConstraint).Request ?? new Xamarin.Forms.Size(10, 10));
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (BindingContext is Item e)
			{
				Xamarin.Forms.Color c = e.GetParam<Xamarin.Forms.Color>("BackgroundColor");
				// A default Color, such as when the parameter is absent, falls back to white, and
				// the color is assigned only when it differs from the current one.
				if (c.IsDefault)
				{
					c = Xamarin.Forms.Color.White;
				}

				if (BackgroundColor != c)
				{
					BackgroundColor = c;
				}
			}

			// The content receives the same binding context, because the frame replaces it as the
			// cell's root.
			this.Content.BindingContext = BindingContext;
		}

		public static Xamarin.Forms.View Wrap(IWindowContext window_context, Xamarin.Forms.View view)
		{
			if (_shouldUseCellFrames(window_context) && FrameCellControlExtensions.GetHasFrame(view))
			{
				return new FrameCellControl(window_context, view);
			}
			else
			{
				return view;
			}
		}

		private static bool _shouldUseCellFrames(IWindowContext window_context)
		{
			Wrapper wrapper = window_context.Wrapper;
			// The lookup is keyed by Wrapper Id. The setting, which defaults to true when absent,
			// is read once, and the cached result stays for that Wrapper even if the setting
			// changes later. SetItem returns a new dictionary, which replaces the field.
			if (!_should_use.TryGetValue(wrapper.Id, out var result))
			{
				result = (bool)wrapper.Settings().GetOrEnsureExists(ListControlExtensions.ListUseCellFrames, () => true);
				_should_use = _should_use.SetItem(wrapper.Id, result);
			}
			return result;
		}

		private static System.Collections.Immutable.ImmutableDictionary<WrapperIdentifier, bool> _should_use = System.Collections.Immutable.ImmutableDictionary<WrapperIdentifier, bool>.Empty;
	}
}
