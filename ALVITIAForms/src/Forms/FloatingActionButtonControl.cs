/*
 * A button view that shows an ImageResource or a FontIcon and runs an AsyncCommand when it is
 * released. Its look is held in bindable properties, and GetBackgroundColor, GetTextColor and
 * GetBorderColor turn a ControlInteractionState into colors. A release reported through
 * ITouchEffectEvents queues _sendClickedAsync on the main thread of the owning Wrapper. That
 * method skips disabled controls, runs the command, reports any command failure to the user and
 * then triggers validation. The constructor needs an IWindowContext, whose Wrapper is kept for
 * that queuing.
 */
using System;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Forms
{
	public class FloatingActionButtonControl : Xamarin.Forms.View, Xamarin.Forms.IImageController, ITouchEffectEvents, IStyledControl
	{
		public static readonly Xamarin.Forms.BindableProperty SourceProperty = Xamarin.Forms.BindableProperty.Create(nameof(Source), typeof(ImageResource), typeof(FloatingActionButtonControl), null, Xamarin.Forms.BindingMode.OneWay);

		public static readonly Xamarin.Forms.BindableProperty FontIconProperty = Xamarin.Forms.BindableProperty.Create(nameof(FontIcon), typeof(FontIcon), typeof(FloatingActionButtonControl), null, Xamarin.Forms.BindingMode.OneWay);

		/// <summary>
		/// The White defaults of the three color properties are overwritten by fixed hex colors in
		/// the constructor, so a new instance never starts with White.
		/// </summary>
		public static readonly Xamarin.Forms.BindableProperty ColorNormalProperty = Xamarin.Forms.BindableProperty.Create(nameof(ColorNormal), typeof(Xamarin.Forms.Color), typeof(FloatingActionButtonControl), Xamarin.Forms.Color.White, Xamarin.Forms.BindingMode.OneWay);

		public static readonly Xamarin.Forms.BindableProperty ColorPressedProperty = Xamarin.Forms.BindableProperty.Create(nameof(ColorPressed), typeof(Xamarin.Forms.Color), typeof(FloatingActionButtonControl), Xamarin.Forms.Color.White, Xamarin.Forms.BindingMode.OneWay);

		public static readonly Xamarin.Forms.BindableProperty ColorRippleProperty = Xamarin.Forms.BindableProperty.Create(nameof(ColorRipple), typeof(Xamarin.Forms.Color), typeof(FloatingActionButtonControl), Xamarin.Forms.Color.White, Xamarin.Forms.BindingMode.OneWay);

		public static readonly Xamarin.Forms.BindableProperty SizeProperty = Xamarin.Forms.BindableProperty.Create(nameof(Size), typeof(FloatingActionButtonSize), typeof(FloatingActionButtonControl), FloatingActionButtonSize.Normal, Xamarin.Forms.BindingMode.OneWay);

		public static readonly Xamarin.Forms.BindableProperty HasShadowProperty = Xamarin.Forms.BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(FloatingActionButtonControl), true, Xamarin.Forms.BindingMode.OneWay);

		/// <summary>
		/// Only ExecuteAsync is used from the command; when the command is null, a click still runs
		/// validation.
		/// </summary>
		public static readonly Xamarin.Forms.BindableProperty ClickedCommandProperty = Xamarin.Forms.BindableProperty.Create(nameof(ClickedCommand), typeof(AsyncCommand), typeof(FloatingActionButtonControl), null, Xamarin.Forms.BindingMode.OneWay);

		private readonly IWindowContext _window_context;

		private readonly Wrapper _wrapper;

		public FloatingActionButtonControl(IWindowContext window_context)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;

			ColorNormal = Xamarin.Forms.Color.FromHex("#337ab7");
			ColorPressed = Xamarin.Forms.Color.FromHex("#285f8f");
			ColorRipple = Xamarin.Forms.Color.FromHex("#63a0d4");

			// The touch effect that delivers SendPressed, SendReleased and SendCanceled is added
			// on every platform except Android, so on Android this constructor attaches no effect.
			if (!global::Platform.IsAndroid())
			{
				Effects.Add(Xamarin.Forms.Effect.Resolve("ALVITIA.TouchEffect"));
			}
		}

		public ImageResource Source
		{
			get
			{
				return (ImageResource) GetValue(SourceProperty);
			}
			set
			{
				SetValue(SourceProperty, value);
			}
		}

		public FontIcon FontIcon
		{
			get
			{
				return (FontIcon) GetValue(FontIconProperty);
			}
			set
			{
				SetValue(FontIconProperty, value);
			}
		}

		public Xamarin.Forms.Color ColorNormal
		{
			get
			{
				return (Xamarin.Forms.Color) GetValue(ColorNormalProperty);
			}
			set
			{
				SetValue(ColorNormalProperty, value);
			}
		}

		public Xamarin.Forms.Color ColorPressed
		{
			get
			{
				return (Xamarin.Forms.Color) GetValue(ColorPressedProperty);
			}
			set
			{
				SetValue(ColorPressedProperty, value);
			}
		}

		public Xamarin.Forms.Color ColorRipple
		{
			get
			{
				return (Xamarin.Forms.Color) GetValue(ColorRippleProperty);
			}
			set
			{
				SetValue(ColorRippleProperty, value);
			}
		}

		public FloatingActionButtonSize Size
		{
			get
			{
				return (FloatingActionButtonSize) GetValue(SizeProperty);
			}
			set
			{
				SetValue(SizeProperty, value);
			}
		}

		public bool HasShadow
		{
			get
			{
				return (bool) GetValue(HasShadowProperty);
			}
			set
			{
				SetValue(HasShadowProperty, value);
			}
		}

		public AsyncCommand ClickedCommand
		{
			get
			{
				return (AsyncCommand) GetValue(ClickedCommandProperty);
			}
			set
			{
				SetValue(ClickedCommandProperty, value);
			}
		}

		private async System.Threading.Tasks.Task _sendClickedAsync()
		{
			// A disabled control ignores the click entirely: no test log, no command and no
			// validation.
			if (!IsEnabled)
			{
				return;
			}

			// The disposable obtained with false stays alive across both the command and the
			// validation, and it is disposed when the block ends, even if validation throws.
			using (this.SetIsEnabledDisposable(nameof(_sendClickedAsync), false))
			{
				if (ALVITIA.Tests.TestRecorder.IsEnabled)
				{
					ALVITIA.Tests.TestRecorder.LogTouch(this);
				}

				// Command failures are reported to the user and do not stop the validation below,
				// but exceptions from TriggerValidationAsync are not caught here.
				try
				{
					if (ClickedCommand != null)
					{
						await ClickedCommand?.ExecuteAsync();
					}
				}
				catch (Exception ex)
				{
					Log.ReportToUser(ex);
				}

				await this.TriggerValidationAsync(ValidationReason.CHANGED);
			}
		}

		/// <summary>
		/// Press and cancel only acknowledge the touch with true; release is the only event that
		/// leads to a click.
		/// </summary>
		bool ITouchEffectEvents.SendPressed(Xamarin.Forms.Point p)
		{
			return true;
		}

		bool ITouchEffectEvents.SendReleased(Xamarin.Forms.Point p)
		{
			// The click is queued rather than awaited, so SendReleased returns true at once and
			// the command runs later on the Wrapper's main thread.
			MainThread.Of(_wrapper).QueueInvokeOnMainThread(
				async () =>
				{
					await _sendClickedAsync();
				});

			return true;
		}

		bool ITouchEffectEvents.SendCanceled(Xamarin.Forms.Point p)
		{
			return true;
		}

		void Xamarin.Forms.IImageController.SetIsLoading(bool isLoading)
		{
			// no implementation
		}

		/// <summary>
		/// Image content is never loaded as an animation.
		/// </summary>
		bool Xamarin.Forms.IImageController.GetLoadAsAnimation()
		{
			return false;
		}

		public Xamarin.Forms.Color GetBackgroundColor(ControlInteractionState state)
		{
			// Checks run in order: TransparentAlways beats everything, then disabled beats pressed
			// and pressed beats hover. The pressed and hover shades come from ColorNormal, and
			// ColorPressed is not read. The two remaining branches differ only at rest: an enabled
			// control that is neither pressed nor hovered gets Transparent under
			// TransparentIfStateNormal and ColorNormal otherwise.
			switch (this.GetTransparency())
			{
				case ControlTransparency.TransparentAlways:
					{
						return Xamarin.Forms.Color.Transparent;
					}
				case ControlTransparency.TransparentIfStateNormal:
					{
						if (!IsEnabled)
						{
							return this.GetBackgroundColorDisabled();
						}
						else if (state.IsMouseLeftDown)
						{
							return ColorNormal.ToPressedColor();
						}
						else if (state.IsHovering)
						{
							return ColorNormal.ToHoveredColor();
						}
						else
						{
							return Xamarin.Forms.Color.Transparent;
						}
					}
				default:
					{
						if (!IsEnabled)
						{
							return this.GetBackgroundColorDisabled();
						}
						else if (state.IsMouseLeftDown)
						{
							return ColorNormal.ToPressedColor();
						}
						else if (state.IsHovering)
						{
							return ColorNormal.ToHoveredColor();
						}
						else
						{
							return ColorNormal;
						}
					}
			}
		}

		/// <summary>
		/// FontIcon must be set, because its default is null; the icon's own color is used for
		/// every state.
		/// </summary>
		public Xamarin.Forms.Color GetTextColor(ControlInteractionState state)
		{
			return FontIcon.Color;
		}

		public Xamarin.Forms.Color GetBorderColor(ControlInteractionState state)
		{
			return Xamarin.Forms.Color.Transparent;
		}
	}
}
