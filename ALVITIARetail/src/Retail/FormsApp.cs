/*
 * Starts the Forms application and supplies its root page with a menu page, toolbar icons, icon
 * visibility rules and a template selector. Before the first page is shown, `_preloadAsync` sets
 * up database access, writes app config and initializes the expression hooks, updating the window
 * progress text before each step. Each of those three steps has its own try/catch, so a failure is
 * logged with Log.Fatal and the next step still runs. Choosing the first page is left to
 * `BuildConfig.Instance`. The nested root page context keeps the app wrapper so its visibility
 * rules can read settings.
 */
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;

using Xamarin.Forms;

using ALVITIA;
using ALVITIA.Framework;
using ALVITIA.Expressions;
using ALVITIA.Crypto;
using ALVITIA.Forms;


namespace ALVITIA.Retail
{
	public sealed class FormsApp : FormsApplication
	{
		/// <summary>
		/// The static constructor runs once, before the first instance is created or any static
		/// member is used, so assets are initialized before the base constructor runs.
		/// </summary>
		static FormsApp()
		{
			AssetsValteria.Initialize();
		}

		public FormsApp(IRootPageNativeContext root_native_context) : base(root_native_context)
		{
		}

		protected override void _navigateToFirstPage()
		{
			BuildConfig.Instance.NavigateToFirstPage(_root_page);
		}

		protected override async Task _preloadAsync()
		{
			// Before/after markers bracket each preload step, prefixed with the runtime type name,
			// so their time gaps show how long each step took.
			StartupPerformance.Add(this.GetType().Name +": _preloadAsync: before SetupDatabaseAccess");

			_root_page.GetWindowProgressHandler().SetText(WindowProgressHandler.TokenPageNavigation, "Load database...");

			// A database failure is only logged; config and code loading are still attempted after
			// it.
			try
			{
				await _wrapper.SetupDatabaseAccessAsync();
			}
			catch(Exception e)
			{
				Log.Fatal(e);
			}

			StartupPerformance.Add(this.GetType().Name +": _preloadAsync: after SetupDatabaseAccess");

			_root_page.GetWindowProgressHandler().SetText(WindowProgressHandler.TokenPageNavigation, "Load config...");

			try
			{
				_wrapper.Get<AppConfigService>().WriteData();
			}
			catch(Exception e)
			{
				Log.Fatal(e);
			}
			
			StartupPerformance.Add(this.GetType().Name +": _preloadAsync: before load code");

			_root_page.GetWindowProgressHandler().SetText(WindowProgressHandler.TokenPageNavigation, "Load code...");

			try
			{
				_wrapper.Get<ExpressionHookService>().EnsureInitialized();
			}
			catch(Exception e)
			{
				Log.Fatal(e);
			}

			StartupPerformance.Add(this.GetType().Name +": _preloadAsync: after load code");

			// Clears the progress text once all three steps have been attempted, whether or not
			// they succeeded.
			_root_page.GetWindowProgressHandler().SetText(WindowProgressHandler.TokenPageNavigation, String.Empty);
		}

		protected override void OnStart()
		{
			base.OnStart();
		}

		protected override void OnSleep()
		{
		}

		protected override void OnResume()
		{
		}

		protected override IRootPageContext _getRootPageContext()
		{
			return new AppRootPageContext(_wrapper);
		}

		private sealed class AppRootPageContext : IRootPageContext
		{
			private readonly Wrapper _wrapper;

			public AppRootPageContext(Wrapper wrapper)
			{
				_wrapper = wrapper;
			}

			MasterPage IRootPageContext.CreateMasterPage(IWindowContext window_context)
			{
				return new RetailMenuPage(window_context);
			}

			/// <summary>
			/// Builds six toolbar icons whose StyleId is the icon kind plus the suffix, e.g.
			/// "sync-icon2"; ShouldEverShowAdditionalIcon later identifies icons by that prefix. An
			/// empty or null suffix passes true as the second constructor argument of the status
			/// icons. The array is returned in the listed order.
			/// </summary>
			ImmutableArray<View> IRootPageContext.GetAdditionalIcons(RootPageControl root_page, string suffix)
			{
				var window_context = root_page as IWindowContext;

				var sync_icon = new SyncIcon(root_page, String.IsNullOrEmpty(suffix)) { AutomationId = "sync-icon" + suffix, StyleId = "sync-icon" + suffix, BackgroundColorNormal = AppStyle.ToolbarBackgroundColor };
				var bluetooth_icon = new BluetoothIcon(root_page, String.IsNullOrEmpty(suffix)) { AutomationId = "bluetooth-icon" + suffix, StyleId = "bluetooth-icon" + suffix, BackgroundColorNormal = AppStyle.ToolbarBackgroundColor };
				var time_icon = new TimeIcon(root_page, String.IsNullOrEmpty(suffix)) { AutomationId = "time-icon" + suffix, StyleId = "time-icon" + suffix, BackgroundColorNormal = AppStyle.ToolbarBackgroundColor };
				var notification_icon = new NotificationIcon(root_page, String.IsNullOrEmpty(suffix)) { AutomationId = "notification-icon" + suffix, StyleId = "notification-icon" + suffix, BackgroundColorNormal = AppStyle.ToolbarBackgroundColor };
				// Unlike the other icons, the help icon always gets true as its second argument. A
				// click opens the help dialog only while `CanOpenMenu` allows it.
				var help_icon = new IconButton(root_page, true) { AutomationId = "help-icon" + suffix, StyleId = "help-icon" + suffix, FontIcon = AssetsForms.FONT_ICON_HELP_OUTLINE_WHITE, SizeRequest = AppStyleBase.ToolbarHeight, BackgroundColorNormal = AppStyleBase.ToolbarBackgroundColor, FontSize = AppStyleBase.ToolbarHeight * 0.7,
					ClickedCommand = new Command( () =>
					{
						if(window_context.CanOpenMenu())
						{
							window_context.GetNavigation().OpenDialog(new HelpSupportDialog(window_context));
						}
					} )
				};
				var deviceactivity_icon = new DeviceActivityIcon(root_page, String.IsNullOrEmpty(suffix)){ AutomationId = "deviceactivity-icon" + suffix, StyleId = "deviceactivity-icon" + suffix, BackgroundColorNormal = AppStyleBase.ToolbarBackgroundColor };

				// exception: icons shown in the menu

				if(suffix == "2")
				{
					// Suffix "2" restyles every icon as opaque, in the menu colour and aligned to
					// the end; the help icon also switches to the black glyph.
					sync_icon.Transparency = ALVITIA.Forms.Properties.ControlTransparency.Opaque;
					sync_icon.BackgroundColorNormal = AppStyle.MenuColor;
					sync_icon.HorizontalOptions = LayoutOptions.End;

					bluetooth_icon.Transparency = ALVITIA.Forms.Properties.ControlTransparency.Opaque;
					bluetooth_icon.BackgroundColorNormal = AppStyle.MenuColor;
					bluetooth_icon.HorizontalOptions = LayoutOptions.End;

					time_icon.Transparency = ALVITIA.Forms.Properties.ControlTransparency.Opaque;
					time_icon.BackgroundColorNormal = AppStyle.MenuColor;
					time_icon.HorizontalOptions = LayoutOptions.End;

					notification_icon.Transparency = ALVITIA.Forms.Properties.ControlTransparency.Opaque;
					notification_icon.BackgroundColorNormal = AppStyle.MenuColor;
					notification_icon.HorizontalOptions = LayoutOptions.End;

					help_icon.FontIcon = AssetsSyvonex.FONT_ICON_HELP_OUTLINE_BLACK;
					help_icon.Transparency = ALVITIA.Forms.Properties.ControlTransparency.Opaque;
					help_icon.BackgroundColorNormal = AppStyle.MenuColor;
					help_icon.HorizontalOptions = LayoutOptions.End;

					deviceactivity_icon.Transparency = ALVITIA.Forms.Properties.ControlTransparency.Opaque;
					deviceactivity_icon.BackgroundColorNormal = AppStyle.MenuColor;
					deviceactivity_icon.HorizontalOptions = LayoutOptions.End;
				}

				return ImmutableArray.ToImmutableArray(
					new View[]
					{
						deviceactivity_icon,
						notification_icon,
						time_icon,
						bluetooth_icon,
						sync_icon,
						help_icon,
					} );
			}

			/// <summary>
			/// Decides visibility in a fixed order: no current page hides every icon, and test mode
			/// then shows every icon. After that, the first StyleId prefix that matches picks the
			/// rule. Every rule except bluetooth and device activity hides the icon on isolated
			/// pages.
			/// </summary>
			bool IRootPageContext.ShouldEverShowAdditionalIcon(RootPageControl root_page, View a)
			{
				var current_page = root_page.GetDetailPage().GetCurrentPage();

				if(null == current_page)
				{
					return false;
				}

				if(global::Platform.TestMode)
				{
					return true;
				}

				var icon = a;

				if(icon.StyleId.StartsWith("time-icon"))
				{
					// The time icon needs all of these: a non-isolated page, the page flag, the
					// current menu's consent and the TimeIsIconVisible setting, cast from object
					// to bool.
					return (!current_page.IsIsolatedPage) && current_page.HasTimeIcon && root_page.GetCurrentMenu().ShouldShowIconTime() && (bool)_wrapper.Settings().Get(FrameworkSettings.TimeIsIconVisible);
				}

				if(icon.StyleId.StartsWith("sync-icon"))
				{
					return (!current_page.IsIsolatedPage) && current_page.HasSyncIcon;
				}

				if(icon.StyleId.StartsWith("bluetooth-icon"))
				{
					// The bluetooth icon ignores page isolation and needs the current user to hold
					// the "bluetooth-appuser" role.
					return current_page.HasBluetoothIcon && root_page.Wrapper.AuthenticationDetails.CurrentUser.HasRole("bluetooth-appuser");
				}

				if(icon.StyleId.StartsWith("deviceactivity-icon"))
				{
					// A non-null page value decides on its own. When it is null, the icon shows if
					// the DeviceActivityIndicatorsEnabled setting is on or the current user has
					// the "root" role.
					return current_page.HasDeviceActivityIcon ?? ((bool)root_page.Wrapper.Settings().Get(FrameworkSettings.DeviceActivityIndicatorsEnabled) || root_page.Wrapper.AuthenticationDetails.CurrentUser.HasRole("root"));
				}

				if(icon.StyleId.StartsWith("help-icon"))
				{
					return (!current_page.IsIsolatedPage) && current_page.HasHelpIcon;
				}

				// Icons with an unrecognised StyleId are shown on every non-isolated page.
				return (!current_page.IsIsolatedPage);
			}

			bool IRootPageContext.ShouldEverShowMenuIcon(RootPageControl root_page)
			{
				return BuildConfig.Instance.IsMenuIconVisible;
			}

			DataTemplateSelector IRootPageContext.GetTemplateSelector(IWindowContext window_context)
			{
				return new UnifiedTemplateSelector(window_context);
			}
		}
	}
}
