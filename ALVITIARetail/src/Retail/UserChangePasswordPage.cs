using System;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Changes the user's password on the servers (change-password): the old password (given by
	/// the caller when known), the new one twice. On success on_changed runs, or the page goes back.
	/// </summary>
	public sealed class UserChangePasswordPage : PageControl
	{
		private readonly IUser _user;
		private readonly Action _on_changed;
		private readonly TextEditControl _entry_old;
		private readonly TextEditControl _entry_new;
		private readonly TextEditControl _entry_repeat;

		public UserChangePasswordPage(IWindowContext window_context, IUser user, string old_password, string message, Action on_changed)
			: base(window_context, "#change password")
		{
			_user = user;
			_on_changed = on_changed;
			_entry_old = new TextEditControl(window_context) { IsPassword = true, Text = old_password ?? string.Empty, Placeholder = "#old password".Translate() };
			_entry_new = new TextEditControl(window_context) { IsPassword = true, Placeholder = "#new password".Translate() };
			_entry_repeat = new TextEditControl(window_context) { IsPassword = true, Placeholder = "#repeat new password".Translate() };
			var layout = new StackLayout { Padding = new Thickness(10), Spacing = 10 };
			if (!string.IsNullOrEmpty(message))
			{
				layout.Children.Add(new TextControl(window_context) { Text = message, LineBreakMode = LineBreakMode.WordWrap });
			}
			layout.Children.Add(_entry_old);
			layout.Children.Add(_entry_new);
			layout.Children.Add(_entry_repeat);
			layout.Children.Add(new TextButton(window_context)
			{
				Text = "#change password".Translate(),
				ColorType = ColorType.Success,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ClickedCommand = new AsyncCommand(ChangeAsync),
			});
			Content = new ScrollView { Content = layout };
		}

		/// <summary>
		/// Refuses an empty new password or one that differs from its repetition; otherwise asks
		/// the servers and reports the result.
		/// </summary>
		public async Task<bool> ChangeAsync()
		{
			var new_password = _entry_new.Text ?? string.Empty;
			if (new_password.Length == 0 || new_password != (_entry_repeat.Text ?? string.Empty))
			{
				Dialogs.OpenMessageBox(_window_context, "#change password", "#the new passwords do not match");
				return false;
			}
			var old_password = _entry_old.Text ?? string.Empty;
			var changed = await Task.Run(() => _wrapper.Get<OnlineAuthenticationService>().ChangePassword(_window_context, _user.user_name_default, old_password, new_password));
			if (!changed)
			{
				Dialogs.OpenMessageBox(_window_context, "#change password", "#password could not be changed");
				return false;
			}
			// the app keeps the new password as the user's (offline login, later requests)
			await _wrapper.Get<OnlineAuthenticationService>().CheckPasswordAndStoreOnlineUserObjectAndSyncUsersAsync(_window_context, _user.user_name_default, new_password);
			if (_on_changed != null)
			{
				_on_changed();
			}
			else
			{
				await _window_context.GetNavigation().NavigateBackAsync();
			}
			return true;
		}
	}
}
