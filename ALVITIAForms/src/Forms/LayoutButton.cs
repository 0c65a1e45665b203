using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A button made of views (see CompositeControl). Its colours follow ColorType (see
	/// ColorTypeMapping) and its interaction state; a click runs the Clicked handlers, then awaits
	/// ClickedCommand.
	/// </summary>
	public class LayoutButton : CompositeControl, IButtonController, IStyledControl
	{
		/// <summary>
		/// Colour of each ColorType; the app's style may replace entries.
		/// </summary>
		public static readonly ColorTypeMap ColorTypeMapping = new ColorTypeMap();

		public event EventHandler Clicked;

		public LayoutButton(IWindowContext window_context) : base(window_context)
		{
		}

		public ICommand ClickedCommand
		{
			get => (ICommand)GetValue(ClickedCommandProperty);
			set => SetValue(ClickedCommandProperty, value);
		}
		public static readonly BindableProperty ClickedCommandProperty =
			BindableProperty.Create(nameof(ClickedCommand), typeof(ICommand), typeof(LayoutButton), null);

		public object ClickedCommandParameter
		{
			get => GetValue(ClickedCommandParameterProperty);
			set => SetValue(ClickedCommandParameterProperty, value);
		}
		public static readonly BindableProperty ClickedCommandParameterProperty =
			BindableProperty.Create(nameof(ClickedCommandParameter), typeof(object), typeof(LayoutButton), null);

		public ColorType ColorType
		{
			get => (ColorType)GetValue(ColorTypeProperty);
			set => SetValue(ColorTypeProperty, value);
		}
		public static readonly BindableProperty ColorTypeProperty =
			BindableProperty.Create(nameof(ColorType), typeof(ColorType), typeof(LayoutButton), ColorType.Default);

		public NamedSize NamedSize
		{
			get => (NamedSize)GetValue(NamedSizeProperty);
			set => SetValue(NamedSizeProperty, value);
		}
		public static readonly BindableProperty NamedSizeProperty =
			BindableProperty.Create(nameof(NamedSize), typeof(NamedSize), typeof(LayoutButton), NamedSize.Default,
				propertyChanged: (b, o, n) => ((LayoutButton)b)._handleNamedSizeChanged((NamedSize)o, (NamedSize)n));

		public ControlTransparency Transparency
		{
			get => ColorProperties.GetTransparency(this);
			set => ColorProperties.SetTransparency(this, value);
		}

		public Color BackgroundColorNormal
		{
			get => ColorProperties.GetBackgroundColorNormal(this);
			set => ColorProperties.SetBackgroundColorNormal(this, value);
		}

		public Color BackgroundColorDisabled
		{
			get => ColorProperties.GetBackgroundColorDisabled(this);
			set => ColorProperties.SetBackgroundColorDisabled(this, value);
		}

		public Color TextColorNormal
		{
			get => ColorProperties.GetTextColorNormal(this);
			set => ColorProperties.SetTextColorNormal(this, value);
		}

		#region XAML support

		public void SetColorTypeFromXaml(ColorType value) => ColorType = value;

		#endregion

		/// <summary>
		/// Re-applies the subclass's DefaultStyle hook.
		/// </summary>
		protected virtual void ApplyDefaultStyle()
		{
		}

		protected virtual void _handleNamedSizeChanged(NamedSize oldValue, NamedSize newValue)
		{
		}

		/// <summary>
		/// Clicked handlers first, then the command (awaited when it is an async command).
		/// Disabled buttons do nothing.
		/// </summary>
		protected virtual async Task _executeHandlersForClickedAsync()
		{
			if (!IsEnabled)
			{
				return;
			}
			Clicked?.Invoke(this, EventArgs.Empty);
			await ClickedCommand.ExecuteCommandAsync(ClickedCommandParameter);
		}

		void IButtonController.SendClicked() => _executeHandlersForClickedAsync().Forget();
		void IButtonController.SendPressed() { }
		void IButtonController.SendReleased() { }

		#region IStyledControl

		public virtual Color GetBackgroundColor(ControlInteractionState state)
		{
			if (!IsEnabled)
			{
				return ColorProperties.GetBackgroundColorDisabled(this);
			}
			var transparency = Transparency;
			var color = ColorTypeMapping.Get(ColorType, BackgroundColorNormal);
			if (transparency == ControlTransparency.TransparentAlways
				|| (transparency == ControlTransparency.TransparentIfStateNormal && !state.IsHovering && !state.IsMouseLeftDown))
			{
				color = Color.Transparent;
			}
			if (state.IsMouseLeftDown)
			{
				return color.A == 0 ? HardcodedStyles.ColorBlockPressed : color.ToPressedColor();
			}
			if (state.IsHovering)
			{
				return color.A == 0 ? HardcodedStyles.ColorBlockHighlight : color.ToHoveredColor();
			}
			return color;
		}

		public virtual Color GetTextColor(ControlInteractionState state)
		{
			return IsEnabled ? TextColorNormal : ColorProperties.GetTextColorDisabled(this);
		}

		public virtual Color GetBorderColor(ControlInteractionState state) => Color.Transparent;

		#endregion

		/// <summary>
		/// Colours per ColorType; Default (and any type without an entry) keeps the given colour.
		/// </summary>
		public sealed class ColorTypeMap
		{
			private readonly Dictionary<ColorType, Color> _colors = new Dictionary<ColorType, Color>
			{
				[ColorType.Primary] = Color.FromHex("#3b87c8"),
				[ColorType.Secondary] = Color.FromHex("#6c757d"),
				[ColorType.SecondaryFurthermost] = Color.FromHex("#adb5bd"),
				[ColorType.Tertiary] = Color.FromHex("#e0e0e0"),
				[ColorType.Success] = Color.FromHex("#28a745"),
				[ColorType.Done] = Color.FromHex("#28a745"),
				[ColorType.Green] = Color.FromHex("#28a745"),
				[ColorType.Info] = Color.FromHex("#17a2b8"),
				[ColorType.Warning] = Color.FromHex("#ff9800"),
				[ColorType.Yellow] = Color.FromHex("#ffc107"),
				[ColorType.Danger] = Color.FromHex("#dc3545"),
				[ColorType.Bad] = Color.FromHex("#dc3545"),
				[ColorType.Accent] = Color.FromHex("#ff5722"),
				[ColorType.Action] = Color.FromHex("#3b87c8"),
				[ColorType.ColorAction] = Color.FromHex("#3b87c8"),
				[ColorType.Base] = Color.FromHex("#214291"),
				[ColorType.ColorBase] = Color.FromHex("#214291"),
				[ColorType.Title] = Color.FromHex("#214291"),
				[ColorType.Calm] = Color.FromHex("#607d8b"),
				[ColorType.Dark] = Color.FromHex("#343a40"),
				[ColorType.Light] = Color.FromHex("#f8f9fa"),
				[ColorType.Disabled] = Color.FromHex("#bcbcbc"),
			};

			public Color Get(ColorType color_type, Color fallback) => _colors.TryGetValue(color_type, out var color) ? color : fallback;

			public Color this[ColorType color_type]
			{
				set => _colors[color_type] = value;
			}
		}
	}
}
