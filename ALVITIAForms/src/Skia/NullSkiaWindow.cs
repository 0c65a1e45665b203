/*
 * Implements ISkiaWindow with no effect: it reports the window as never maximized, ignores every
 * send request and provides no desktop window factory.
 */
using ALVITIA.Forms;

namespace ALVITIA.Skia
{
	public sealed class NullSkiaWindow : ISkiaWindow
	{
		#region ISkiaWindow implementation

		bool ISkiaWindow.GetWindowIsMaximized()
		{
			return false;
		}

		void ISkiaWindow.SendWindowClose()
		{
		}

		void ISkiaWindow.SendWindowMaximize()
		{
		}

		void ISkiaWindow.SendWindowRestore()
		{
		}

		void ISkiaWindow.SendWindowRestoreOrMaximize()
		{
		}

		void ISkiaWindow.SendWindowMinimize()
		{
		}

		Rendering.IDesktopWindowFactory ISkiaWindow.GetDesktopWindowFactory()
		{
			return null;
		}

		#endregion
	}
}
