using ALVITIA.Skia.Text;

namespace ALVITIA.Skia
{
	/// <summary>
	/// A text node that takes room in the layout (e.g. a cursor) without being a character.
	/// </summary>
	public interface IRenderableTextNode
	{
		float GetWidth();
		void SetLayout(TextCharacterLayout layout, TextPaint paint);
	}
}
