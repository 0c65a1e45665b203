using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// One tab of a DesktopTabControl: its title, a tag to find it by, and its content, made on
	/// first show.
	/// </summary>
	public sealed class DesktopTabItem
	{
		private readonly IWindowContext _window_context;
		private readonly Func<DesktopTabControl, View> _content_func;
		private View _content;

		public DesktopTabItem(IWindowContext window_context, string title, object tag, Func<DesktopTabControl, View> content_func)
		{
			_window_context = window_context;
			Title = title;
			Tag = tag;
			_content_func = content_func;
		}

		public string Title { get; set; }
		public object Tag { get; }
		public bool IsClosable { get; set; }

		/// <summary>
		/// The content, if it was made already.
		/// </summary>
		public View Content => _content;

		internal View GetOrCreateContent(DesktopTabControl tabcontrol) => _content ??= _content_func(tabcontrol);

		public override string ToString() => $"[DesktopTabItem: {Title} ({Tag})]";
	}
}
