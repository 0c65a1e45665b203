namespace ALVITIA.Skia
{
	/// <summary>
	/// The desktop window a SkiaHost is shown in (title bar buttons act on it).
	/// </summary>
	public interface ISkiaWindow
	{
		bool GetWindowIsMaximized();
		void SendWindowClose();
		void SendWindowMaximize();
		void SendWindowRestore();
		void SendWindowRestoreOrMaximize();
		void SendWindowMinimize();
		Rendering.IDesktopWindowFactory GetDesktopWindowFactory();
	}
}
