/*
 * Shows the tenant-selection page: one non-closable tab holds a centered column with a button for
 * each server from ServerService, plus several extra buttons whose transparency depends on whether
 * the current user's names include "sysop-demo". Picking a server goes through _selectServer,
 * which locks the column, loads PreloadData on a background task behind a progress dialog, and
 * then hands the loaded data to TourplannerMain2Page. _layout_buttons is set while _makeLayout
 * builds the tab, so the constructor has to finish before any button handler runs. The static
 * _isLoaded flag is shared by every instance of the page and controls how long the progress dialog
 * stays open.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Standard;


using ALVITIA.Retail.Tourplanner.Models;

using Xamarin.Forms;

using ALVITIA.Skia;

namespace ALVITIA.Retail.Tourplanner.Pages
{
	public sealed class TourplannerSelectTenantPage : PageControl, IPermissionsDisable
	{
		/// <summary>
		/// Static, so one flag is shared by all instances; it is false while a preload runs, and
		/// the progress dialog started in _selectServer stays up until it is set back to true.
		/// </summary>
		private static bool _isLoaded;

		private readonly DesktopTabControl _tabcontrol;
		/// <summary>
		/// Set by _makeLayout to the vertical button column; _selectServer toggles the enabled
		/// state of every child in it, and the window buttons use it as their anchor element.
		/// </summary>
		private StackLayout _layout_buttons;

		public TourplannerSelectTenantPage(IWindowContext window_context) : base(window_context, "#tourplanner")
		{
      _tabcontrol = new DesktopTabControl(_window_context);
      Grid.SetRow(_tabcontrol, 0);
      Grid.SetColumn(_tabcontrol, 0);
      Content = _tabcontrol;

      DesktopTabItem tenants_tab;
      {
        var tab1_layout = _makeLayout();

        // The content factory ignores its parent argument and returns the same layout that was
        // built above.
        tenants_tab = new DesktopTabItem(_window_context, "Mandanten-Auswahl", "tenants", parent => tab1_layout)
        {
          IsClosable = false
        };
      }

			_tabcontrol.AddTab(tenants_tab);
			_tabcontrol.FocusTab(tenants_tab);
		}

		private StackLayout _makeLayout()
		{
			var layout_main = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			// Must be assigned before any button is clicked, because every handler below reads
			// _layout_buttons.
			this._layout_buttons = layout_main;

			layout_main.Children.Add(new TextControl(_window_context)
			{
				Text = "Bitte wählen Sie einen Mandanten aus:"
			});

			layout_main.Children.Add(new TextControl(_window_context)
			{
				Text = "",
				HeightRequest = 10
			});

			// Sorted descending by the last space-separated word of DisplayName, then by ServerId;
			// for example the last words "10" and "9" are compared as strings, so "9" comes first,
			// and a name with no spaces uses the whole name.
			foreach (var s in _wrapper.Get<ServerService>().GetAll().OrderByDescending(s => s.DisplayName.Split(' ').Last()).ThenBy(s => s.ServerId))
			{
				var button_terminal = new TextButton(_window_context)
				{
					Text = s.DisplayName,
					HeightRequest = 32,
					ClickedCommand = new Command(() =>
					{
						// Only exceptions thrown synchronously by _selectServer are caught here;
						// failures inside its background task are reported by the task itself.
						try
						{
							this._selectServer(s);
						}
						catch (Exception ex)
						{
							Dialogs.OpenMessageBox(_window_context, ex);
						}
					})
				};
				layout_main.Children.Add(button_terminal);
			}

			// Candidates are ordered the same way as the visible buttons and the final one is
			// taken; seg_server is null when no server has tenant display name "SEG".
			var seg_server = _wrapper.Get<ServerService>().GetAll().Where(s => s.TenantDisplayName == "SEG").OrderByDescending(s => s.DisplayName.Split(' ').Last()).ThenBy(s => s.ServerId).LastOrDefault();
			layout_main.Children.Add(new TextButton(_window_context)
			{
				Text = "",
				HeightRequest = 32,
				Transparency = !_wrapper.AuthenticationDetails.CurrentUser.user_names.Contains("sysop-demo") ? ControlTransparency.Transparent : ControlTransparency.Normal,
				ClickedCommand = new Command(() =>
				{
					try
					{
						// Opens the same tenant path with skipSync set, although _selectServer
						// does not read that flag. Without a "SEG" tenant the button does nothing.
						if (seg_server != null)
							this._selectServer(seg_server, skipSync: true);
					}
					catch (Exception ex)
					{
						Dialogs.OpenMessageBox(_window_context, ex);
					}
				})
			});

			layout_main.Children.Add(new TextButton(_window_context)
			{
				Text = "",
				HeightRequest = 32,
				Transparency = !_wrapper.AuthenticationDetails.CurrentUser.user_names.Contains("sysop-demo") ? ControlTransparency.Transparent : ControlTransparency.Normal,
				ClickedCommand = new Command(() =>
				{
          // Each click creates and focuses another tab that shows a DataGridExample.
          var test_tab = new DesktopTabItem(_window_context, "Test", "test", parent => new DataGridExample(_window_context));

          _tabcontrol.AddTab(test_tab);
					_tabcontrol.FocusTab(test_tab);
				})
			});

			layout_main.Children.Add(new TextButton(_window_context)
			{
				Text = "",
				HeightRequest = 32,
				Transparency = !_wrapper.AuthenticationDetails.CurrentUser.user_names.Contains("sysop-demo") ? ControlTransparency.Transparent : ControlTransparency.Normal,
				ClickedCommand = new Command(async () =>
				{
					// Opens a separate desktop window, puts a DesktopContentPage in it without
					// adding it to the navigation stack, and fills the page with a
					// DataGridExample.
					var window = _layout_buttons.ToElementModel().AllocateDesktopWindow("grid_example");
          ((DesktopContentPage)await window.GetWindowContext().GetNavigation().NavigateToAsync(
            () => new DesktopContentPage(window.GetWindowContext()),
            NavigationFlags.NoStackAdding)).SetContent(new DataGridExample(_window_context));

          window.SetSize(new Size(1300, 700));
					window.ActivateWindow();
				})
			});

			layout_main.Children.Add(new TextButton(_window_context)
			{
				Text = "",
				HeightRequest = 32,
				Transparency = !_wrapper.AuthenticationDetails.CurrentUser.user_names.Contains("sysop-demo") ? ControlTransparency.Transparent : ControlTransparency.Normal,
				ClickedCommand = new Command(async () =>
				{
					// Does the same as the previous button under the same window name, but the
					// content is ExampleForms1.
					var window = _layout_buttons.ToElementModel().AllocateDesktopWindow("grid_example");
					((DesktopContentPage)await window.GetWindowContext().GetNavigation().NavigateToAsync(
            () => new DesktopContentPage(window.GetWindowContext()),
            NavigationFlags.NoStackAdding)).SetContent(new ExampleForms1(_window_context));

          window.SetSize(new Size(1300, 700));
					window.ActivateWindow();
				})
			});

			layout_main.Children.Add(new TextButton(_window_context)
			{
				Text = "",
				HeightRequest = 32,
				Transparency = !_wrapper.AuthenticationDetails.CurrentUser.user_names.Contains("sysop-demo") ? ControlTransparency.Transparent : ControlTransparency.Normal,
				ClickedCommand = new Command(async () =>
				{
					var assistant_example = new AssistantExample(_window_context);
					await AssistantDesktopWindowHandler.StartAsync(_layout_buttons, assistant_example);
				})
			});

			// The two FillAndExpand controls on either side take up the spare width, which keeps
			// the button column horizontally centered.
			return new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Padding = 20,
				Children =
				{
					new TextControl(_window_context)
					{
						HorizontalOptions = LayoutOptions.FillAndExpand
					},
					_layout_buttons,
					new TextControl(_window_context)
					{
						HorizontalOptions = LayoutOptions.FillAndExpand
					}
				}
			};
		}

		private void _selectServer(Server selected_server, bool skipSync = false)
		{
			var selected_server_id = selected_server.ServerId;

			// Every child is disabled, the two text controls included, so no second server can be
			// picked while a load is in progress.
			foreach (var c in _layout_buttons.Children)
			{
				DeclarationScope.IsEnabled[c] = false;
			}

			// Set before the task starts, because the caching key below is built from
			// ServerInfo.SelectedServerId.
			ServerInfo.SetSelectedServerId(selected_server_id);

			Task.Run(() =>
			{
				_isLoaded = false;
				// The predicate keeps the dialog open while _isLoaded is false, and
				// send_progress_func passes each progress title from PreloadData into the dialog.
				Framework.ProgressDialog2.StartCaching(_window_context, "#please wait", "load_" + ServerInfo.SelectedServerId, () => !_isLoaded, out var send_progress_func);

				PreloadData global_data;
				try
				{
					global_data = new PreloadData(_window_context.Wrapper, selected_server_id, title =>
					{
						send_progress_func(title);
					});

					// A full collection of all generations is forced once the preload has
					// finished, before the server info is marked ready.
					GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
					Framework.ServerInfo.MakeReady();
				}
				catch (Exception ex)
				{
					// Set first so the progress dialog closes; the buttons are then enabled again
					// on the main thread, so the user can pick another server.
					_isLoaded = true;
					Device.BeginInvokeOnMainThread(() =>
					{
						foreach (var c in _layout_buttons.Children)
						{
							DeclarationScope.IsEnabled[c] = true;
						}
						Dialogs.OpenMessageBox(_window_context, ex);
					});
					return;
				}

				_isLoaded = true;

				// Navigation and window maximizing touch the UI, so they are dispatched to the
				// main thread. A preload failure above is shown in a message box on the main
				// thread instead of reaching the click handler.
				Device.BeginInvokeOnMainThread(() =>
				{
					// Maximizes the native window before TourplannerMain2Page replaces this page;
					// the Permanent flag is passed along with the navigation.
					this.ToElementModel().GetRenderer().Platform.SkiaWindow.SendWindowMaximize();

					_window_context.GetNavigation().NavigateTo(new TourplannerMain2Page(_window_context, global_data), NavigationFlags.Permanent);
				});
			}).Forget();
		}
	}
}
