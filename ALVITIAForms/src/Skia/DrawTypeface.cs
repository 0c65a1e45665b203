using System;

namespace ALVITIA.Skia
{
	/// <summary>
	/// Names a font; an empty name is the default font. Fonts are looked up by a part of their
	/// file name (see SkiaHelper.GetTypefaceByName).
	/// </summary>
	public struct DrawTypeface : IEquatable<DrawTypeface>
	{
		public static readonly DrawTypeface DEFAULT = default;
		public static readonly DrawTypeface MONOSPACE = new DrawTypeface("DejaVuSansMono");
		public static readonly DrawTypeface ICON = new DrawTypeface("MaterialIcons");

		private readonly string _font_name;

		public DrawTypeface(string font_name)
		{
			_font_name = font_name;
		}

		public string FontName => _font_name ?? string.Empty;

		public static bool operator ==(DrawTypeface a, DrawTypeface b) => a.FontName == b.FontName;
		public static bool operator !=(DrawTypeface a, DrawTypeface b) => !(a == b);

		public bool Equals(DrawTypeface other) => this == other;
		public override bool Equals(object obj) => obj is DrawTypeface t && this == t;
		public override int GetHashCode() => FontName.GetHashCode();
		public override string ToString() => FontName;
	}
}
