/*
 * Layout button whose whole area is filled by a WindowIconControl, with icon kind, size and font
 * size forwarded to that control. A static DefaultStyle hook is applied at construction and again
 * whenever ApplyDefaultStyle runs. Kind and SizeRequest are bindable, and their change callbacks
 * push the new values into the inner control. SizeRequest also sets the button's own width and
 * height requests.
 */
using System;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public class WindowIconButton : LayoutButton
	{
		/// <summary>
		/// Static and shared by every button; assign it before buttons are created to style them
		/// all.
		/// </summary>
		public static Action<WindowIconButton> DefaultStyle = Events.Empty;
		private readonly WindowIconControl _control_icon;

		public WindowIconButton(IWindowContext window_context) : base(window_context)
		{
			Padding = 0;
			// Zero padding lets the icon control take the full button area.
			FillControl = _control_icon = new WindowIconControl(window_context);
			DefaultStyle(this);
		}

		public WindowIconControl WindowIconControl => _control_icon;

		protected override void ApplyDefaultStyle()
		{
			DefaultStyle(this);
		}

		/// <summary>
		/// The callback fires only on a change, so the default CLOSE is never pushed to the inner
		/// control, which defaults to CLOSE as well.
		/// </summary>
		public static readonly BindableProperty KindProperty = BindableProperty.Create(nameof(WindowIconControl.Kind), typeof(WindowIconControlKind), typeof(WindowIconButton), WindowIconControlKind.CLOSE, BindingMode.TwoWay, null, (bindable, oldValue, newValue) => ((WindowIconButton)bindable).OnKindChanged((WindowIconControlKind)oldValue, (WindowIconControlKind)newValue));
		public WindowIconControlKind Kind { get { return (WindowIconControlKind)GetValue(KindProperty); } set { SetValue(KindProperty, value); } }

		/// <summary>
		/// Because the callback fires only on change, the default of 24 sets no width or height
		/// request until a different size is assigned.
		/// </summary>
		public static readonly BindableProperty SizeRequestProperty = BindableProperty.Create(nameof(WindowIconControl.SizeRequest), typeof(int), typeof(WindowIconButton), 24, BindingMode.TwoWay, null, (bindable, oldValue, newValue) => ((WindowIconButton)bindable).OnSizeRequestChanged((int)oldValue, (int)newValue));
		public int SizeRequest { get { return (int)GetValue(SizeRequestProperty); } set { SetValue(SizeRequestProperty, value); } }

		/// <summary>
		/// Not bindable; it reads and writes the inner control directly.
		/// </summary>
		public double FontSize { get { return _control_icon.FontSize; } set { _control_icon.FontSize = value; } }

		private void OnKindChanged(WindowIconControlKind oldValue, WindowIconControlKind newValue)
		{
			_control_icon.Kind = newValue;
		}

		private void OnSizeRequestChanged(int oldValue, int newValue)
		{
			// Inside the callback SizeRequest already equals newValue.
			WidthRequest = SizeRequest;
			HeightRequest = SizeRequest;
			_control_icon.SizeRequest = newValue;
		}
	}
}
