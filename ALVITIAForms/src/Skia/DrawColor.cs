using System;
using System.Runtime.InteropServices;

namespace ALVITIA.Skia
{
	/// <summary>
	/// A 32-bit ARGB colour. In memory (little-endian) it is one BGRA pixel, so a DrawColor[] can
	/// stand for the bytes of a Bgra8888 surface.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	public struct DrawColor : IEquatable<DrawColor>
	{
		private uint _argb;

		public DrawColor(byte red, byte green, byte blue, byte alpha = 255)
		{
			_argb = ((uint)alpha << 24) | ((uint)red << 16) | ((uint)green << 8) | blue;
		}

		public DrawColor(uint argb)
		{
			_argb = argb;
		}

		public uint RawColor => _argb;
		public byte Alpha => (byte)(_argb >> 24);
		public byte Red => (byte)(_argb >> 16);
		public byte Green => (byte)(_argb >> 8);
		public byte Blue => (byte)_argb;

		public DrawColor WithAlpha(byte alpha) => new DrawColor(Red, Green, Blue, alpha);

		/// <summary>
		/// This colour with <paramref name="over"/> blended on top of it (source over).
		/// </summary>
		public DrawColor With(DrawColor over)
		{
			var r = Red;
			var g = Green;
			var b = Blue;
			var a = Alpha;
			With(ref r, ref g, ref b, ref a, over.Red, over.Green, over.Blue, over.Alpha);
			return new DrawColor(r, g, b, a);
		}

		/// <summary>
		/// Blends the colour (red, green, blue) with coverage <paramref name="alpha"/> over the
		/// pixel channels r, g, b, a in place.
		/// </summary>
		public static void With(ref byte r, ref byte g, ref byte b, ref byte a, byte red, byte green, byte blue, byte alpha)
		{
			if (alpha == 255)
			{
				r = red;
				g = green;
				b = blue;
				a = 255;
				return;
			}
			var inv = 255 - alpha;
			r = (byte)((red * alpha + r * inv) / 255);
			g = (byte)((green * alpha + g * inv) / 255);
			b = (byte)((blue * alpha + b * inv) / 255);
			a = (byte)(alpha + a * inv / 255);
		}

		// Same conversions as SkiaExtensions.ToDrawColor / ToFormsColor.
		public static implicit operator DrawColor(Xamarin.Forms.Color color) => new DrawColor((byte)(color.R * 255.0), (byte)(color.G * 255.0), (byte)(color.B * 255.0), (byte)(color.A * 255.0));
		public static implicit operator Xamarin.Forms.Color(DrawColor color) => new Xamarin.Forms.Color(color.Red / 255.0, color.Green / 255.0, color.Blue / 255.0, color.Alpha / 255.0);

		public static bool operator ==(DrawColor a, DrawColor b) => a._argb == b._argb;
		public static bool operator !=(DrawColor a, DrawColor b) => a._argb != b._argb;

		public bool Equals(DrawColor other) => _argb == other._argb;
		public override bool Equals(object obj) => obj is DrawColor c && c._argb == _argb;
		public override int GetHashCode() => (int)_argb;
		public override string ToString() => $"#{_argb:X8}";
	}
}
