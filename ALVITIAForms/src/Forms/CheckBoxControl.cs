using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A check box; a click toggles Checked, which runs CheckedChangedCommand with the new value
	/// and starts validation.
	/// </summary>
	public class CheckBoxControl : View, IWindowContextReference
	{
		protected readonly IWindowContext _window_context;

		public CheckBoxControl(IWindowContext window_context)
		{
			_window_context = window_context;
		}

		public IWindowContext GetWindowContext() => _window_context;

		public bool Checked
		{
			get => (bool)GetValue(CheckedProperty);
			set => SetValue(CheckedProperty, value);
		}
		public static readonly BindableProperty CheckedProperty =
			BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CheckBoxControl), false, BindingMode.TwoWay,
				propertyChanged: (b, o, n) => ((CheckBoxControl)b)._onCheckedChanged((bool)n));

		public ICommand CheckedChangedCommand { get; set; }

		public Color ColorChecked { get; set; } = HardcodedStyles.ColorCheckboxActiveBackground;
		public Color ColorUnchecked { get; set; } = HardcodedStyles.ColorCheckboxInactiveBackground;

		private void _onCheckedChanged(bool value)
		{
			CheckedChangedCommand.ExecuteCommandAsync(new CheckedChangedEventArgs(value)).Forget();
			Properties.ViewValidation.TriggerValidationAsync(this, Properties.ValidationReason.CHANGED).Forget();
		}
	}

	public sealed class CheckedChangedEventArgs : EventArgs
	{
		public bool NewValue { get; }

		public CheckedChangedEventArgs(bool new_value)
		{
			NewValue = new_value;
		}
	}
}
