/*
 * Toolbar button that opens the time sheet page and shows the user's time state as its icon. While
 * the control has a parent, it listens to TimeStateService.StateChanged and applies the current
 * state at once. The handler hides the icon unless the user has a complete profile and a valid,
 * connected database. Otherwise it sets visibility from the current TimeUserService entry and
 * picks the alarm, time or default icon for WORK, BREAK or any other state.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Retail;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	public class TimeIcon : IconButton
	{
		public bool _use_white_icons;

		public TimeIcon(IWindowContext window_context, bool use_white_icons) : base(window_context, true)
		{
			_use_white_icons = use_white_icons;

			FontIcon = _use_white_icons ? AssetsSyvonex.FONT_ICON_TIME_WHITE : AssetsSyvonex.FONT_ICON_TIME_BLACK;
			SizeRequest = AppStyle.ToolbarHeight;
			BackgroundColorNormal = AppStyle.ToolbarBackgroundColor;
			FontSize = AppStyle.ToolbarHeight * 0.7;
			ClickedCommand = new Command(() =>
			{
				if (window_context.CanOpenMenu()) window_context.GetNavigation().NavigateTo(new TimeSheetPage(window_context));
			});
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();

			// Unsubscribing on detach keeps the service from holding on to and updating a removed
			// icon.
			var service = Wrapper.Get<TimeStateService>();
			if (Parent != null)
			{
				service.StateChanged += _handleStateChanged;
				_handleStateChanged(this, new TimeStateChangedEventArgs(service.CurrentState));
			}
			else
			{
				service.StateChanged -= _handleStateChanged;
			}
		}

		/// <summary>
		/// Nothing awaits this async void handler, so every failure is caught here and leaves the
		/// icon hidden.
		/// </summary>
		private async void _handleStateChanged(object sender, TimeStateChangedEventArgs e)
		{
			try
			{
				if (global::Platform.IsNot(UserInterface.Android_Kiosk))
					await Task.Delay(1000);

				if (Parent == null)
					return;

				// The profile and database checks run on a worker thread. Parent is checked again
				// afterwards because the control may have been removed in the meantime.
				var is_logged_in = await Task.Run(() =>
				{
					return Authentication.UserHasCompleteProfile(_wrapper) &&
					       DatabaseSetup.IsDatabaseConnected(_wrapper) &&
					       DatabaseSetup.HasValidDatabase(_wrapper);
				});

				if (Parent == null)
					return;

				if (is_logged_in)
				{
					var is_visible = Wrapper.Get<TimeUserService>().Current()?.IsTimeIconVisible ?? false;

					Log.Debug($"is_visible: {is_visible}");
					DeclarationScope.IsVisible[this] = is_visible;

					switch (e.NewState)
					{
						case TimeState.WORK:
							FontIcon = _use_white_icons ? AssetsSyvonex.FONT_ICON_ACCESS_ALARM_WHITE : AssetsSyvonex.FONT_ICON_ACCESS_ALARM_BLACK;
							break;
						case TimeState.BREAK:
							FontIcon = _use_white_icons ? AssetsSyvonex.FONT_ICON_ACCESS_TIME_WHITE : AssetsSyvonex.FONT_ICON_ACCESS_TIME_BLACK;
							break;
						default:
							FontIcon = _use_white_icons ? AssetsSyvonex.FONT_ICON_TIME_WHITE : AssetsSyvonex.FONT_ICON_TIME_BLACK;
							break;
					}
				}
				else
				{
					Log.Debug($"user is not logged in or databae is not connected (yet) => no time icon");
					DeclarationScope.IsVisible[this] = false;
				}
			}
			catch (Exception ex)
			{
				DeclarationScope.IsVisible[this] = false;
				Log.Error(ex);
			}
		}
	}
}
