/*
 * Holds one tab's header text, tag and content factory, and lazily builds the tab's button and
 * content view. The button is created on first request with the translated header. Content is
 * built by the factory only when asked with create set, then cached. SetActive records focus and
 * recolours the button.
 */
using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class MobileTabItem
	{
		private readonly IWindowContext _window_context;
		private readonly string _header;
		private readonly object _tag;
		private readonly Func<View> _content_func;
		/// <summary>
		/// Set by AddTab before GetButtonView is first called there, since the button keeps the
		/// parent it is built with.
		/// </summary>
		private MobileTabControl _parent;
		private View _content;
		private MobileTabControlButton _button;
		private bool _is_tab_focused;

		public bool IsTabFocused
		{
			get { return _is_tab_focused; }
		}

		public string Header
		{
			get { return this._header; }
		}

		public object Tag
		{
			get { return this._tag; }
		}

		public MobileTabItem(IWindowContext window_context, string header, object tag, Func<View> content_func)
		{
			this._window_context = window_context;
			this._header = header;
			this._tag = tag;
			this._content_func = content_func;
		}

		internal void SetParentControl(MobileTabControl parent)
		{
			this._parent = parent;
		}

		public MobileTabControlButton GetButtonView()
		{
			if (this._button == null)
			{
				this._button = new MobileTabControlButton(this._window_context, this._parent, this)
				{
					Text = this.Header.Translate()
				};
				this._button.UpdateColors();
			}
			return this._button;
		}

		/// <summary>
		/// Returns null until content is built; with create false the factory is never called.
		/// </summary>
		public View GetContentView(bool create)
		{
			if (this._content == null & create)
				this._content = this._content_func();
			return this._content;
		}

		internal void SetActive(bool value)
		{
			this._is_tab_focused = value;

			this.GetButtonView()?.UpdateColors();
		}
	}
}
