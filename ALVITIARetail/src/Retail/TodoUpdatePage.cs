using System;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Shown while the to-do lists are worked out: runs the to-do rules over the requests and
	/// tickets of the user (the signed-in user when none is given), then replaces itself with the
	/// list page the factory builds from the result.
	/// </summary>
	public sealed class TodoUpdatePage : PageControl
	{
		private readonly Func<TodoCache, IUser, BasePageControl> _page_factory;
		private readonly IUser _user;

		public TodoUpdatePage(IWindowContext window_context, Func<TodoCache, IUser, BasePageControl> page_factory, IUser user = null)
			: base(window_context, "#todo page")
		{
			_page_factory = page_factory;
			_user = user ?? _wrapper.AuthenticationDetails.CurrentUser;
			Content = new TextControl(window_context)
			{
				Text = "#updating todos".Translate(),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};
			// Once the page is on screen: the list the update shows then comes after it.
			Appeared.Add(0, async () => await UpdateAsync());
		}

		/// <summary>
		/// The cache key names the user and the day, e.g. "3f2a...-2026-12-13".
		/// </summary>
		public async Task UpdateAsync()
		{
			try
			{
				var key = _user.user_guid + "-" + DateTime.Now.ToString("yyyy-MM-dd");
				var todo_cache = await Task.Run(() => TodoCache.CreateNewAsync(_wrapper, key, _user));
				await _window_context.GetNavigation().NavigateToAsync(_page_factory(todo_cache, _user));
				await _window_context.GetNavigation().DeleteFromHistoryAsync(page => ReferenceEquals(page, this));
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				Dialogs.OpenMessageBox(_window_context, ex);
			}
		}
	}
}
