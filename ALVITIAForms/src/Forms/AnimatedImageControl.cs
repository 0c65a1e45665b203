using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Displays a rotating/moving image - a spinner - to show the calculations are done in the background.
	/// </summary>
	public class AnimatedImageControl : Image
	{
		public AnimatedImageControl(IWindowContext window_context)
		{
			_window_context = window_context;
			// Starts playback so an animated image source spins as soon as it is shown.
			this.IsAnimationPlaying = true; // let the spinner spin
		}

		readonly IWindowContext _window_context;

		/// <summary>
		/// Assign an icon to the control.
		/// </summary>
		/// <value>The icon displayed by the control.</value>
		public ImageResource Resource
		{
			get => (ImageResource)GetValue(ResourceProperty);
			set => SetValue(ResourceProperty, value);
		}

		void OnResourceChanged(ImageResource oldValue, ImageResource newValue)
		{
			// Converted through the window's wrapper each time the resource changes.
			Source = newValue?.ToImageSource(_window_context.Wrapper);
		}

		public static readonly BindableProperty ResourceProperty = BindableProperty.Create(nameof(Resource), typeof(ImageResource), typeof(AnimatedImageControl), default(ImageResource), propertyChanged: (bindable, oldValue, newValue) => ((AnimatedImageControl)bindable).OnResourceChanged((ImageResource)oldValue, (ImageResource)newValue));
	}
}
