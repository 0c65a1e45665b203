/*
 * A frame whose shadow, corner radius and border color are set for each platform, with the border
 * shade chosen by BorderColorType. The constructor and the property's change callback both call
 * _updateColors, so the look follows the current property value.
 */
namespace ALVITIA.Forms
{
	public class FrameControl : Xamarin.Forms.Frame
	{
		public static readonly Xamarin.Forms.BindableProperty BorderColorTypeProperty = Xamarin.Forms.BindableProperty.Create(nameof(BorderColorType), typeof(FrameBorderColorType), typeof(FrameControl), FrameBorderColorType.Light, Xamarin.Forms.BindingMode.OneWay, null, (o, oldValue, newValue) => ((FrameControl)o)._updateColors());

		protected readonly IWindowContext _window_context;

		protected readonly Wrapper _wrapper;

		public FrameControl(IWindowContext window_context)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;

			_updateColors();
		}

		public FrameBorderColorType BorderColorType
		{
			get
			{
				return (FrameBorderColorType) GetValue(BorderColorTypeProperty);
			}
			set
			{
				SetValue(BorderColorTypeProperty, value);
			}
		}

		private void _updateColors()
		{
			var border_color_type = BorderColorType;
			// Light picks one hex shade and any other value picks the second. iOS and UWP get no
			// shadow and radius 4, Android gets a shadow and radius 0, and other platforms are
			// left unchanged.
			if (global::Platform.IsIos())
			{
				HasShadow = false;
				CornerRadius = 4;
				BorderColor = Xamarin.Forms.Color.FromHex((border_color_type == FrameBorderColorType.Light ? "#e0e0e0" : "#4c4c4c"));
			}

			if (global::Platform.IsAndroid())
			{
				HasShadow = true;
				CornerRadius = 0;
				BorderColor = Xamarin.Forms.Color.FromHex((border_color_type == FrameBorderColorType.Light ? "#e0e0e0" : "#4c4c4c"));
			}

			if (global::Platform.IsUwp())
			{
				HasShadow = false;
				CornerRadius = 4;
				BorderColor = Xamarin.Forms.Color.FromHex((border_color_type == FrameBorderColorType.Light ? "#e0e0e0" : "#4c4c4c"));
			}
		}
	}
}
