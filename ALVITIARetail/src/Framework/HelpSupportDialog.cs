using System;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	/// <summary>
	/// The help dialog of the toolbar and the help menu: the app and build, the signed-in user
	/// (what support asks for first) and a close button.
	/// </summary>
	public sealed class HelpSupportDialog : DialogControl
	{
		public HelpSupportDialog(IWindowContext window_context)
			: base(window_context, "#help")
		{
			var app = global::Platform.ApplicationDetails;
			var user = _wrapper.AuthenticationDetails.CurrentUser;
			var layout = new StackLayout { Padding = new Thickness(10), Spacing = 10 };
			layout.Children.Add(new TextControl(window_context)
			{
				Text = "#help support text".Translate(),
				LineBreakMode = LineBreakMode.WordWrap,
			});
			layout.Children.Add(new TextControl(window_context)
			{
				Text = string.Join("\n", app?.AppTitleLong, app?.BuildComment, user == null || user.is_empty ? string.Empty : user.user_guid).Trim(),
				LineBreakMode = LineBreakMode.WordWrap,
			});
			layout.Children.Add(new TextButton(window_context)
			{
				Text = "#close".Translate(),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ClickedCommand = new Command(() => _window_context.GetNavigation().CloseDialog(this)),
			});
			Content = new ScrollView { Content = layout };
		}
	}
}
