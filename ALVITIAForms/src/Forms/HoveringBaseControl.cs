/*
 * A content view that opens and closes a custom desktop context-menu view by running commands
 * stored on it through IDesktopContextMenuController. A null content is replaced by a placeholder
 * text control.
 */
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public abstract class HoveringBaseControl : Xamarin.Forms.ContentView
		, IDesktopContextMenuController
	{
		Command IDesktopContextMenuController.CustomViewOpenCommand { get; set; }
		Command IDesktopContextMenuController.CustomViewCloseCommand { get; set; }

		public HoveringBaseControl(IWindowContext window_context, View content)
		{
			Content = content ?? new TextControl(window_context)
			{
				Text = "empty"
			};
		}

		/// <summary>
		/// Does nothing if no open command was assigned, yet it returns true in every case.
		/// </summary>
		internal bool Open()
		{
			(this as IDesktopContextMenuController)?.CustomViewOpenCommand?.Execute(null);
			return true;
		}

		internal void Close()
		{
			(this as IDesktopContextMenuController)?.CustomViewCloseCommand?.Execute(null);
		}
	}

	public sealed class HoveringContentControl : HoveringBaseControl
	{
		public HoveringContentControl(IWindowContext window_context, View content)
		:base(window_context, content)
		{
		}
	}
}
