using System;
using System.IO;
using SkiaSharp;

namespace ALVITIA.Rendering
{
    /// <summary>
    /// A font file that renders single glyphs as 8-bit coverage (on SkiaSharp).
    /// </summary>
    public sealed class FontFace
    {
        private readonly SKTypeface _typeface;

        /// <summary>
        /// Reads the whole stream and closes it.
        /// </summary>
        public FontFace(Stream stream)
        {
            using (stream)
            {
                _typeface = SKTypeface.FromStream(stream) ?? throw new InvalidDataException("Not a font file");
            }
        }

        public bool HasGlyph(CodePoint code_point) => _typeface.GetGlyph(code_point.Value) != 0;

        public FontGlyph GetGlyph(CodePoint code_point, float pixel_size) => new FontGlyph(_typeface, code_point, pixel_size);
    }

    /// <summary>
    /// One glyph at one size: its rendered box and a way to draw it into a coverage surface.
    /// </summary>
    public sealed class FontGlyph
    {
        private readonly SKTypeface _typeface;
        private readonly string _text;
        private readonly float _pixel_size;
        private readonly SKRect _bounds;

        internal FontGlyph(SKTypeface typeface, CodePoint code_point, float pixel_size)
        {
            _typeface = typeface;
            _text = char.ConvertFromUtf32(code_point.Value);
            _pixel_size = pixel_size;
            using var paint = _makePaint();
            paint.MeasureText(_text, ref _bounds);
        }

        public int RenderWidth => Math.Max(1, (int)Math.Ceiling(_bounds.Width));
        public int RenderHeight => Math.Max(1, (int)Math.Ceiling(_bounds.Height));

        /// <summary>
        /// Draws the glyph's coverage into the surface, its box at the surface's top left.
        /// </summary>
        public void RenderTo(FontSurface surface)
        {
            var info = new SKImageInfo(surface.Width, surface.Height, SKColorType.Alpha8, SKAlphaType.Premul);
            using var sk_surface = SKSurface.Create(info, surface.Bits, surface.Pitch);
            using var paint = _makePaint();
            sk_surface.Canvas.DrawText(_text, -_bounds.Left, -_bounds.Top, paint);
            sk_surface.Canvas.Flush();
        }

        private SKPaint _makePaint() => new SKPaint
        {
            Typeface = _typeface,
            TextSize = _pixel_size,
            IsAntialias = true,
            Color = SKColors.White
        };
    }

    /// <summary>
    /// Memory a glyph is rendered into: one byte a pixel, Pitch bytes a row.
    /// </summary>
    public struct FontSurface
    {
        public IntPtr Bits;
        public int Width;
        public int Height;
        public int Pitch;
    }

    /// <summary>
    /// A Unicode code point.
    /// </summary>
    public readonly struct CodePoint
    {
        public int Value { get; }

        public CodePoint(int value)
        {
            Value = value;
        }

        public static explicit operator CodePoint(char c) => new CodePoint(c);
        public static explicit operator CodePoint(int value) => new CodePoint(value);
    }
}
