namespace ALVITIA.Skia
{
	public interface IClipboardService : IService
	{
		string GetClipboardText();
		void SetClipboardText(string text);
	}
}
