/*
 * Hosts an expression playground on a per-window debug overlay, with a small button that reopens
 * it when collapsed. Get keeps one overlay per window id. ShowAsync and HideAsync store the
 * enabled setting, then add or remove the overlay from that window's debug overlay on the main
 * thread. CheckEnabledAsync chooses between them from the setting and the user's roles.
 * SetExpanded switches between control and button, which LayoutChildren places.
 */
using System.Threading.Tasks;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	public sealed class ExpressionPlaygroundOverlay
		: Layout<View>
	{
		public ExpressionPlaygroundOverlay(IWindowContext window_context)
		{
			_wrapper = window_context.Wrapper;
			_window_context = window_context;
			// The overlay itself lets touches pass to what lies beneath, while turning off
			// cascading keeps its child button and control clickable.
			this.InputTransparent = true;
			this.CascadeInputTransparent = false;

			{
				_button_show = new IconButton(window_context, true);
				_button_show.BackgroundColorNormal = Color.FromHex("#b7b7b7");
				_button_show.SizeRequest = 20;
				_button_show.FontIcon = AssetsForms.FONT_ICON_CODE_BRACES_BOX_BLACK;
				_button_show.ClickedCommand = new AsyncCommand(async () =>
				{
					await SetExpanded(true);
				});

				this.Children.Add(_button_show);
			}

			{
				_control = new ExpressionPlaygroundControl(window_context, this);
				this.Children.Add(_control);
			}

			// _is_expanded starts false, so a new overlay opens collapsed with only the button
			// visible; the returned task is already complete.
			SetExpanded(_is_expanded).Forget();
		}

		public static bool IsAllowed(Wrapper wrapper)
		{
			var user = wrapper.AuthenticationDetails.CurrentUser;

			if (user.HasRole("root", "expression-superadmin"))
				return true;

			return false;
		}

		public static ExpressionPlaygroundOverlay Get(IWindowContext window_context)
		{
			var window_id = window_context.GetId();

			if (_instances.TryGetValue(window_id, out var instance))
				return instance;

			instance = new ExpressionPlaygroundOverlay(window_context);
			// A window id seen before returns the cached overlay, so ShowAsync and HideAsync act
			// on the same instance.
			_instances = _instances.SetItem(window_id, instance);
			return instance;
		}

		public async Task ShowAsync()
		{
			_wrapper.Settings().Set(ExpressionSettings.PlaygroundEnabled, true);

			await _wrapper.MainThread().InvokeOnMainThreadAsync(() =>
			{
				DebugOverlayControl.Get(_window_context).AddChild(this);
			});
		}

		public async Task HideAsync()
		{
			_wrapper.Settings().Set(ExpressionSettings.PlaygroundEnabled, false);

			await _wrapper.MainThread().InvokeOnMainThreadAsync(() =>
			{
				DebugOverlayControl.Get(_window_context).RemoveChild(this);
			});
		}

		public async Task CheckEnabledAsync()
		{
			// A user without the roles goes through HideAsync, which also stores the setting as
			// false.
			if ((bool)_wrapper.Settings().Get(ExpressionSettings.PlaygroundEnabled) && IsAllowed(_wrapper))
				await ShowAsync();
			else
				await HideAsync();
		}

		public Task SetExpanded(bool value)
		{
			_is_expanded = value;

			// The control and button always get opposite visibility.
			_control.SetIsVisibleScoped(nameof(SetExpanded), value);
			_button_show.SetIsVisibleScoped(nameof(SetExpanded), !value);

			return Task.CompletedTask;
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			{
				// A 20×20 button 5 px from the right edge, 100 px down; width 400 puts it at
				// x+375.
				_button_show.Layout(new Rectangle(x + width - 25.0, y + 100.0, 20.0, 20.0));
			}

			{
				// Inset 35 px on each side and 100 px top and bottom: 400×800 gives a 330×600 area
				// at (35,100).
				_control.Layout(new Rectangle(x + 35.0, y + 100.0, width - 35.0 - 35.0, height - 200.0));
			}
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
		}

		private readonly Wrapper _wrapper;
		private readonly IWindowContext _window_context;

		private readonly IconButton _button_show;
		private readonly ExpressionPlaygroundControl _control;
		private bool _is_expanded;

		private static System.Collections.Immutable.ImmutableDictionary<long, ExpressionPlaygroundOverlay> _instances = System.Collections.Immutable.ImmutableDictionary<long, ExpressionPlaygroundOverlay>.Empty;
	}
}
