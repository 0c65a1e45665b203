namespace ALVITIA.Skia
{
	/// <summary>
	/// The renderer a TextEditor draws for.
	/// </summary>
	public interface ITextEditorRenderer
	{
		Wrapper Wrapper { get; }
		DrawSize GetTextSize();
		void SendScheduleSkiaInvalidation();
		void SendUnfocus();
	}
}
