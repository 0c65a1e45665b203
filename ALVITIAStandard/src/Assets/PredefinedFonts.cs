using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SkiaSharp;

namespace ALVITIA.Assets.PredefinedFonts
{
    /// <summary>
    /// Glyph bitmaps for the managed text renderer, drawn once from the font the system has for
    /// the family (the default font when it has none). Each entry is (code point, name, the
    /// pixel size it was drawn at, rows of coverage digits '0'-'9' or '.' separated by spaces).
    /// </summary>
    internal static class PredefinedBitmapFactory
    {
        public const int BASE_SIZE = 24;

        public static (int index, string name, int width, string bitmap)[] Make(string family, IEnumerable<int> code_points)
        {
            using var typeface = SKFontManager.Default.MatchFamily(family) ?? SKTypeface.Default;
            using var paint = new SKPaint { Typeface = typeface, TextSize = BASE_SIZE, IsAntialias = true, Color = SKColors.White };
            var metrics = paint.FontMetrics;
            var height = Math.Max(2, (int)Math.Ceiling(metrics.Descent - metrics.Ascent));
            var result = new List<(int, string, int, string)>();
            foreach (var code_point in code_points)
            {
                if (typeface.GetGlyph(code_point) == 0)
                {
                    continue;
                }
                var text = char.ConvertFromUtf32(code_point);
                var width = Math.Max(1, (int)Math.Ceiling(paint.MeasureText(text)));
                result.Add((code_point, text, BASE_SIZE, _render(paint, text, width, height, -metrics.Ascent)));
            }
            return result.ToArray();
        }

        private static string _render(SKPaint paint, string text, int width, int height, float baseline)
        {
            using var bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Alpha8, SKAlphaType.Premul));
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.DrawText(text, 0, baseline, paint);
            }
            var pixels = bitmap.Bytes;
            var rows = new StringBuilder();
            for (var y = 0; y < height; y++)
            {
                if (y > 0)
                {
                    rows.Append(' ');
                }
                for (var x = 0; x < width; x++)
                {
                    var value = pixels[y * bitmap.RowBytes + x];
                    rows.Append(value == 0 ? '.' : (char)('0' + Math.Max(1, value * 9 / 255)));
                }
            }
            return rows.ToString();
        }

        /// <summary>
        /// Printable ASCII and Latin-1.
        /// </summary>
        public static IEnumerable<int> Latin => Enumerable.Range(33, 94).Concat(Enumerable.Range(161, 95));
    }

    public static class LiberationSansRegular
    {
        public static readonly Lazy<(int index, string name, int width, string bitmap)[]> PredefinedBitmaps =
            new Lazy<(int, string, int, string)[]>(() => PredefinedBitmapFactory.Make("Liberation Sans", PredefinedBitmapFactory.Latin));
    }

    public static class DejaVuSansMono
    {
        public static readonly Lazy<(int index, string name, int width, string bitmap)[]> PredefinedBitmaps =
            new Lazy<(int, string, int, string)[]>(() => PredefinedBitmapFactory.Make("DejaVu Sans Mono", PredefinedBitmapFactory.Latin));
    }

    /// <summary>
    /// The icon font's private-use glyphs (U+E000 to U+F8FF) the system font has.
    /// </summary>
    public static class MaterialIconsRegular
    {
        public static readonly Lazy<(int index, string name, int width, string bitmap)[]> PredefinedBitmaps =
            new Lazy<(int, string, int, string)[]>(() => PredefinedBitmapFactory.Make("Material Icons", Enumerable.Range(0xE000, 0x1900)));
    }
}
