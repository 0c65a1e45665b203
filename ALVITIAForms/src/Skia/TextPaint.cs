/*
 * Describes immutable text styling (wrapper, color, font size, typeface) and measures glyphs
 * through PrimitiveFontRendering. The constructor builds one identity string from all the values,
 * and equality, hashing, ordering and ToString all rely only on that string. Measuring truncates
 * the fractional font size to an integer.
 */
using System;

namespace ALVITIA.Skia
{
    public class TextPaint : IEquatable<TextPaint>, IComparable<TextPaint>
	{
		private readonly Wrapper _wrapper;
		private readonly string _id;
		private readonly DrawColor _color;
		private readonly double _fontsize;
		private readonly DrawTypeface _typeface;

		public Wrapper Wrapper => _wrapper;
		public string UniqueIdentifier => _id;
		public DrawColor Color => _color;
		public double FontSize => _fontsize;
		public DrawTypeface Typeface => _typeface;

		private PreferredFontStyle _fontstyle => _typeface == DrawTypeface.MONOSPACE ? PreferredFontStyle.MONO : PreferredFontStyle.DEFAULT;

		public TextPaint(Wrapper wrapper, DrawColor color, double fontSize, DrawTypeface typeface = default)
		{
			_wrapper = wrapper;
			_color = color;
			_fontsize = fontSize;
			_typeface = typeface;
			// Any two paints with the same wrapper Id, ARGB channels, size and font name are
			// equal, even if their typeface objects differ. The size is formatted with the current
			// culture.
			_id = $"{wrapper.Id}|{_color.Alpha}|{_color.Red}|{color.Green}|{color.Blue}|{_fontsize}|{_typeface.FontName}";
		}

		public float GetLineHeight()
		{
			// The height of the 'A' glyph serves as the line height. A size of 12.7 is measured as
			// 12.
			return PrimitiveFontRendering.GetCharacter(_wrapper, 'A', _typeface, (int) _fontsize).Height;
		}

		public DrawSizeI MeasureCharacter(char character)
		{
			return PrimitiveFontRendering.MeasureCharacter(_wrapper, character, _typeface, (int) _fontsize);
		}

		public override string ToString()
		{
			return UniqueIdentifier;
		}

		public override int GetHashCode()
		{
			return UniqueIdentifier.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as TextPaint);
		}

		public bool Equals(TextPaint other)
		{
			if (other is null) return false;
			if (ReferenceEquals(this, other)) return true;
			// A subclass instance never equals a base instance, even when the identifiers match.
			if (GetType() != other.GetType()) return false;
			return UniqueIdentifier == other.UniqueIdentifier;
		}

		internal static TextPaint GetDebugTextPaint(Wrapper wrapper)
		{
			return new TextPaint(wrapper, DrawColors.White, 8, DrawTypeface.MONOSPACE);
		}

		int IComparable<TextPaint>.CompareTo(TextPaint other)
		{
			// The string comparison is culture-sensitive, not ordinal.
			return UniqueIdentifier.CompareTo(other.UniqueIdentifier);
		}

		public static bool operator ==(TextPaint left, TextPaint right)
		{
			// Two null operands are equal. A null left operand with a non-null right one is
			// unequal.
			if (left is null) return right is null;
			return left.Equals(right);
		}

		public static bool operator !=(TextPaint left, TextPaint right)
		{
			return !(left == right);
		}
	}
}
