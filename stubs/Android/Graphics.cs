// Stand-in for Mono.Android's Android.Graphics (Color, Paint, Canvas, Bitmap, Path, Rect, Matrix,
// Typeface), Android.Graphics.Drawables and Android.Animation. Values are kept; a bitmap's pixels,
// a canvas drawing on a bitmap, a path, and the decoding and encoding of JPEG and PNG files are
// SkiaSharp's (the drawing library Android's own graphics are built on).
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        private readonly int _argb;

        public Color(int argb) => _argb = argb;
        public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255) { }
        public Color(byte r, byte g, byte b, byte a) => _argb = (a << 24) | (r << 16) | (g << 8) | b;
        public Color(int r, int g, int b) : this((byte)r, (byte)g, (byte)b) { }
        public Color(int r, int g, int b, int a) : this((byte)r, (byte)g, (byte)b, (byte)a) { }

        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;
        public int ToArgb() => _argb;

        public static Color Argb(int a, int r, int g, int b) => new Color(r, g, b, a);
        public static Color Rgb(int r, int g, int b) => new Color(r, g, b);
        public static Color ParseColor(string text) => new Color(System.Drawing.ColorTranslator.FromHtml(text).ToArgb());
        public static int GetAlphaComponent(int color) => (color >> 24) & 0xFF;
        public static int GetRedComponent(int color) => (color >> 16) & 0xFF;
        public static int GetGreenComponent(int color) => (color >> 8) & 0xFF;
        public static int GetBlueComponent(int color) => color & 0xFF;

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF00FF00));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));
        public static Color DarkGray => new Color(unchecked((int)0xFF444444));
        public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));
        public static Color OrangeRed => new Color(unchecked((int)0xFFFF4500));

        public static implicit operator int(Color c) => c._argb;
        public static explicit operator Color(int argb) => new Color(argb);
        public static bool operator ==(Color a, Color b) => a._argb == b._argb;
        public static bool operator !=(Color a, Color b) => a._argb != b._argb;
        public bool Equals(Color other) => _argb == other._argb;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => _argb;
    }

    public class Point : Java.Lang.Object
    {
        public Point() { }
        public Point(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public class PointF : Java.Lang.Object
    {
        public PointF() { }
        public PointF(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) => Set(left, top, right, bottom);
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
        public int CenterX() => (Left + Right) / 2;
        public int CenterY() => (Top + Bottom) / 2;
        public bool Contains(int x, int y) => x >= Left && x < Right && y >= Top && y < Bottom;
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        internal SKRect ToSKRect() => new SKRect(Left, Top, Right, Bottom);
    }

    public class RectF : Java.Lang.Object
    {
        public RectF() { }
        public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
        public float Width() => Right - Left;
        public float Height() => Bottom - Top;
        public float CenterX() => (Left + Right) / 2;
        public float CenterY() => (Top + Bottom) / 2;
        public void Set(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        internal SKRect ToSKRect() => new SKRect(Left, Top, Right, Bottom);
    }

    public class Outline : Java.Lang.Object
    {
        public Rect Bounds { get; } = new Rect();
        public float Radius { get; private set; }
        public void SetRect(int left, int top, int right, int bottom) => Bounds.Set(left, top, right, bottom);
        public void SetRoundRect(int left, int top, int right, int bottom, float radius) { SetRect(left, top, right, bottom); Radius = radius; }
        public void SetOval(int left, int top, int right, int bottom) => SetRect(left, top, right, bottom);
    }

    public enum Format { Unknown = 0, Opaque = -1, Transparent = -2, Translucent = -3, Rgba8888 = 1 }

    public enum ImageFormatType { Unknown = 0, Rgb565 = 4, Nv16 = 16, Nv21 = 17, Yuy2 = 20, Jpeg = 256, Yuv420888 = 35 }

    public static class ImageFormat
    {
        public static int GetBitsPerPixel(ImageFormatType format) => format switch
        {
            ImageFormatType.Nv21 => 12,
            ImageFormatType.Yuv420888 => 12,
            ImageFormatType.Nv16 => 16,
            ImageFormatType.Yuy2 => 16,
            ImageFormatType.Rgb565 => 16,
            _ => -1,
        };
    }

    [Flags]
    public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, Dither = 4, UnderlineText = 8, StrikeThruText = 16, FakeBoldText = 32, SubpixelText = 128 }

    public class Paint : Java.Lang.Object
    {
        public Paint() { }
        public Paint(PaintFlags flags) => Flags = flags;

        public PaintFlags Flags { get; set; }
        public Color Color { get; set; } = Color.Black;
        public int Alpha { get; set; } = 255;
        public float StrokeWidth { get; set; }
        public float TextSize { get; set; } = 12;
        public bool AntiAlias { get => Flags.HasFlag(PaintFlags.AntiAlias); set => Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias; }
        public bool Dither { get; set; }
        public bool FilterBitmap { get; set; }
        public Typeface Typeface { get; private set; } = Typeface.Default;
        public Style Style_ { get; private set; } = Style.Fill;
        public Align TextAlign { get; set; } = Align.Left;
        public Cap StrokeCap { get; set; } = Cap.Butt;
        public Join StrokeJoin { get; set; } = Join.Miter;

        public void SetStyle(Style style) => Style_ = style;
        public Typeface SetTypeface(Typeface typeface) { Typeface = typeface; return typeface; }
        public void SetARGB(int a, int r, int g, int b) => Color = new Color(r, g, b, a);
        public Shader SetShader(Shader shader) => shader;
        public void SetShadowLayer(float radius, float dx, float dy, Color color) { }
        public PorterDuffXfermode SetXfermode(PorterDuffXfermode mode) => mode;
        public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.5f;
        public void GetTextBounds(string text, int start, int end, Rect bounds) => bounds.Set(0, (int)-TextSize, (int)MeasureText(text.Substring(start, end - start)), 0);
        public float Ascent() => -TextSize * 0.8f;
        public float Descent() => TextSize * 0.2f;

        internal SKPaint ToSKPaint() => new SKPaint
        {
            Color = new SKColor((uint)(int)Color).WithAlpha((byte)(Color.A * Alpha / 255)),
            IsAntialias = AntiAlias,
            StrokeWidth = StrokeWidth,
            Style = (SKPaintStyle)Style_,
            StrokeCap = (SKStrokeCap)StrokeCap,
            StrokeJoin = (SKStrokeJoin)StrokeJoin,
            TextSize = TextSize,
            TextAlign = (SKTextAlign)TextAlign,
            Typeface = SKTypeface.FromFamilyName(Typeface.Family, (SKFontStyleWeight)(Typeface.IsBold ? 700 : 400), SKFontStyleWidth.Normal, Typeface.IsItalic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright),
        };

        public enum Style { Fill = 0, Stroke = 1, FillAndStroke = 2 }
        public enum Align { Left = 0, Center = 1, Right = 2 }
        public enum Cap { Butt = 0, Round = 1, Square = 2 }
        public enum Join { Miter = 0, Round = 1, Bevel = 2 }
    }

    public class Shader : Java.Lang.Object
    {
        public enum TileMode { Clamp = 0, Repeat = 1, Mirror = 2 }
    }

    public static class PorterDuff
    {
        public enum Mode { Clear = 0, Src = 1, Dst = 2, SrcOver = 3, DstOver = 4, SrcIn = 5, DstIn = 6, SrcOut = 7, DstOut = 8, SrcAtop = 9, DstAtop = 10, Xor = 11, Multiply = 13, Screen = 14 }
    }

    public class PorterDuffXfermode : Java.Lang.Object
    {
        public PorterDuffXfermode(PorterDuff.Mode mode) => Mode = mode;
        public PorterDuff.Mode Mode { get; }
    }

    public class PorterDuffColorFilter : Java.Lang.Object
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { }
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(string family, TypefaceStyle style)
        {
            Family = family;
            Style = style;
        }

        public string Family { get; }
        public TypefaceStyle Style { get; }
        public bool IsBold => Style.HasFlag(TypefaceStyle.Bold);
        public bool IsItalic => Style.HasFlag(TypefaceStyle.Italic);

        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static Typeface DefaultBold { get; } = new Typeface("sans-serif", TypefaceStyle.Bold);
        public static Typeface SansSerif { get; } = Default;
        public static Typeface Serif { get; } = new Typeface("serif", TypefaceStyle.Normal);
        public static Typeface Monospace { get; } = new Typeface("monospace", TypefaceStyle.Normal);

        public static Typeface Create(string family, TypefaceStyle style) => new Typeface(family, style);
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Family ?? Default.Family, style);
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager assets, string path) => new Typeface(path, TypefaceStyle.Normal);
        public static Typeface CreateFromFile(string path) => new Typeface(path, TypefaceStyle.Normal);
    }

    public class Path : Java.Lang.Object
    {
        internal readonly SKPath _path = new SKPath();

        public bool IsEmpty => _path.IsEmpty;
        public void MoveTo(float x, float y) => _path.MoveTo(x, y);
        public void LineTo(float x, float y) => _path.LineTo(x, y);
        public void QuadTo(float x1, float y1, float x2, float y2) => _path.QuadTo(x1, y1, x2, y2);
        public void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3) => _path.CubicTo(x1, y1, x2, y2, x3, y3);
        public void AddCircle(float x, float y, float radius, Direction dir) => _path.AddCircle(x, y, radius, (SKPathDirection)dir);
        public void AddArc(RectF oval, float start_angle, float sweep_angle) => _path.AddArc(oval.ToSKRect(), start_angle, sweep_angle);
        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir) => _path.AddRoundRect(rect.ToSKRect(), rx, ry, (SKPathDirection)dir);
        public void AddRect(RectF rect, Direction dir) => _path.AddRect(rect.ToSKRect(), (SKPathDirection)dir);
        public void Close() => _path.Close();
        public void Reset() => _path.Reset();

        public enum Direction { Cw = 0, Ccw = 1 }
    }

    public class Matrix : Java.Lang.Object
    {
        private readonly float[] _values = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

        public void Reset() { var i = new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 }; Array.Copy(i, _values, 9); }
        public void GetValues(float[] values) => Array.Copy(_values, values, 9);
        public void SetValues(float[] values) => Array.Copy(values, _values, 9);
        public bool PostScale(float sx, float sy) { _values[0] *= sx; _values[1] *= sx; _values[2] *= sx; _values[3] *= sy; _values[4] *= sy; _values[5] *= sy; return true; }
        public bool PostScale(float sx, float sy, float px, float py) { PostTranslate(-px, -py); PostScale(sx, sy); return PostTranslate(px, py); }
        public bool PostTranslate(float dx, float dy) { _values[2] += dx; _values[5] += dy; return true; }
        public bool PostRotate(float degrees) => PostRotate(degrees, 0, 0);

        public bool PostRotate(float degrees, float px, float py)
        {
            double r = degrees * Math.PI / 180;
            float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
            PostTranslate(-px, -py);
            for (int col = 0; col < 3; col++)
            {
                float x = _values[col], y = _values[3 + col];
                _values[col] = c * x - s * y;
                _values[3 + col] = s * x + c * y;
            }
            return PostTranslate(px, py);
        }

        public bool SetRectToRect(RectF src, RectF dst, ScaleToFit stf)
        {
            Reset();
            PostTranslate(-src.Left, -src.Top);
            PostScale(dst.Width() / src.Width(), dst.Height() / src.Height());
            return PostTranslate(dst.Left, dst.Top);
        }

        /// <summary>The affine map of up to three point pairs (a fourth pair is not used).</summary>
        public bool SetPolyToPoly(float[] src, int src_index, float[] dst, int dst_index, int point_count)
        {
            Reset();
            if (point_count == 0)
                return true;
            float sx = src[src_index], sy = src[src_index + 1], dx = dst[dst_index], dy = dst[dst_index + 1];
            if (point_count == 1)
                return PostTranslate(dx - sx, dy - sy);
            float ux = src[src_index + 2] - sx, uy = src[src_index + 3] - sy, vx = dst[dst_index + 2] - dx, vy = dst[dst_index + 3] - dy;
            float ax, ay, bx, by;
            if (point_count == 2)
            {
                // Two pairs: rotation, scale and translation (the perpendiculars map too).
                ax = -uy; ay = ux; bx = -vy; by = vx;
            }
            else
            {
                ax = src[src_index + 4] - sx; ay = src[src_index + 5] - sy; bx = dst[dst_index + 4] - dx; by = dst[dst_index + 5] - dy;
            }
            float det = ux * ay - uy * ax;
            if (det == 0)
                return false;
            // M * [u a] = [v b]  =>  M = [v b] * inverse([u a])
            float i00 = ay / det, i01 = -ax / det, i10 = -uy / det, i11 = ux / det;
            _values[0] = vx * i00 + bx * i10; _values[1] = vx * i01 + bx * i11;
            _values[3] = vy * i00 + by * i10; _values[4] = vy * i01 + by * i11;
            _values[2] = dx - (_values[0] * sx + _values[1] * sy);
            _values[5] = dy - (_values[3] * sx + _values[4] * sy);
            return true;
        }

        public void MapPoints(float[] pts)
        {
            for (int i = 0; i + 1 < pts.Length; i += 2)
            {
                float x = pts[i], y = pts[i + 1];
                pts[i] = _values[0] * x + _values[1] * y + _values[2];
                pts[i + 1] = _values[3] * x + _values[4] * y + _values[5];
            }
        }

        internal SKMatrix ToSKMatrix() => new SKMatrix(_values[0], _values[1], _values[2], _values[3], _values[4], _values[5], _values[6], _values[7], _values[8]);

        public const int MscaleX = 0, MskewX = 1, MtransX = 2, MskewY = 3, MscaleY = 4, MtransY = 5;

        public enum ScaleToFit { Fill = 0, Start = 1, Center = 2, End = 3 }
    }

    /// <summary>Draws on its bitmap (a canvas made without one draws nowhere).</summary>
    public class Canvas : Java.Lang.Object
    {
        private readonly SKCanvas _canvas;

        public Canvas() { }
        public Canvas(Bitmap bitmap) { Width = bitmap.Width; Height = bitmap.Height; _canvas = new SKCanvas(bitmap._bitmap); }

        public int Width { get; }
        public int Height { get; }
        public int Save() => _canvas?.Save() ?? 1;
        public void Restore() => _canvas?.Restore();
        public void Translate(float dx, float dy) => _canvas?.Translate(dx, dy);
        public void Scale(float sx, float sy) => _canvas?.Scale(sx, sy);
        public void Rotate(float degrees) => _canvas?.RotateDegrees(degrees);
        public void Rotate(float degrees, float px, float py) => _canvas?.RotateDegrees(degrees, px, py);
        public bool ClipRect(Rect rect) { _canvas?.ClipRect(rect.ToSKRect()); return true; }
        public bool ClipPath(Path path) { _canvas?.ClipPath(path._path); return true; }
        public void DrawColor(Color color) => _canvas?.DrawColor(new SKColor((uint)(int)color));
        public void DrawColor(Color color, PorterDuff.Mode mode) => _canvas?.DrawColor(new SKColor((uint)(int)color), Enum.Parse<SKBlendMode>(mode.ToString(), true));
        public void DrawPath(Path path, Paint paint) => _draw(paint, p => _canvas.DrawPath(path._path, p));
        public void DrawText(string text, float x, float y, Paint paint) => _draw(paint, p => _canvas.DrawText(text, x, y, p));
        public void DrawTextOnPath(string text, Path path, float h_offset, float v_offset, Paint paint) => _draw(paint, p => _canvas.DrawTextOnPath(text, path._path, h_offset, v_offset, p));
        public void DrawCircle(float cx, float cy, float radius, Paint paint) => _draw(paint, p => _canvas.DrawCircle(cx, cy, radius, p));
        public void DrawLine(float x1, float y1, float x2, float y2, Paint paint) => _draw(paint, p => _canvas.DrawLine(x1, y1, x2, y2, p));
        public void DrawRect(RectF rect, Paint paint) => _draw(paint, p => _canvas.DrawRect(rect.ToSKRect(), p));
        public void DrawRect(Rect rect, Paint paint) => _draw(paint, p => _canvas.DrawRect(rect.ToSKRect(), p));
        public void DrawRect(float l, float t, float r, float b, Paint paint) => _draw(paint, p => _canvas.DrawRect(new SKRect(l, t, r, b), p));
        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) => _draw(paint, p => _canvas.DrawRoundRect(rect.ToSKRect(), rx, ry, p));
        public void DrawOval(RectF oval, Paint paint) => _draw(paint, p => _canvas.DrawOval(oval.ToSKRect(), p));
        public void DrawArc(RectF oval, float start_angle, float sweep_angle, bool use_center, Paint paint) => _draw(paint, p => _canvas.DrawArc(oval.ToSKRect(), start_angle, sweep_angle, use_center, p));
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => _draw(paint, p => _canvas.DrawBitmap(bitmap._bitmap, left, top, p));
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) => _draw(paint, p => _canvas.DrawBitmap(bitmap._bitmap, src?.ToSKRect() ?? bitmap._bitmap.Info.Rect, dst.ToSKRect(), p));
        public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint) => _draw(paint, p => _canvas.DrawBitmap(bitmap._bitmap, src?.ToSKRect() ?? bitmap._bitmap.Info.Rect, dst.ToSKRect(), p));

        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint) => _draw(paint, p =>
        {
            var sk_matrix = matrix.ToSKMatrix();
            _canvas.Save();
            _canvas.Concat(ref sk_matrix);
            _canvas.DrawBitmap(bitmap._bitmap, 0, 0, p);
            _canvas.Restore();
        });

        private void _draw(Paint paint, Action<SKPaint> draw)
        {
            if (_canvas == null)
                return;
            using var sk_paint = paint?.ToSKPaint() ?? new SKPaint();
            draw(sk_paint);
            _canvas.Flush();
        }
    }

    /// <summary>Pixels in memory (a SkiaSharp bitmap); JPEG and PNG are encoded by SkiaSharp.</summary>
    public class Bitmap : Java.Lang.Object
    {
        internal readonly SKBitmap _bitmap;

        private Bitmap(SKBitmap bitmap, Config config)
        {
            _bitmap = bitmap;
            _config = config;
        }

        private Bitmap(int width, int height, Config config) : this(new SKBitmap(Math.Max(1, width), Math.Max(1, height), SKColorType.Bgra8888, SKAlphaType.Premul), config)
        {
            _bitmap.Erase(SKColors.Transparent);
        }

        public int Width => _bitmap.Width;
        public int Height => _bitmap.Height;
        private readonly Config _config;

        public Config GetConfig() => _config;
        public bool IsRecycled { get; private set; }
        public int ByteCount => _bitmap.ByteCount;
        public int RowBytes => _bitmap.RowBytes;
        public bool HasAlpha => true;

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config);

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var bitmap = new Bitmap(width, height, source.GetConfig());
            using (var canvas = new SKCanvas(bitmap._bitmap))
                canvas.DrawBitmap(source._bitmap, -x, -y);
            return bitmap;
        }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => CreateBitmap(source, x, y, width, height, null, false);

        public static Bitmap CreateScaledBitmap(Bitmap source, int width, int height, bool filter)
            => new Bitmap(source._bitmap.Resize(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul), filter ? SKFilterQuality.Medium : SKFilterQuality.None), source.GetConfig());

        public int GetPixel(int x, int y) => (int)(uint)_bitmap.GetPixel(x, y);
        public void SetPixel(int x, int y, Color color) => _bitmap.SetPixel(x, y, new SKColor((uint)(int)color));

        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
                for (int col = 0; col < width; col++)
                    pixels[offset + row * stride + col] = GetPixel(x + col, y + row);
        }

        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
                for (int col = 0; col < width; col++)
                    SetPixel(x + col, y + row, new Color(pixels[offset + row * stride + col]));
        }

        public void EraseColor(Color color) => _bitmap.Erase(new SKColor((uint)(int)color));
        public Bitmap Copy(Config config, bool is_mutable) => new Bitmap(_bitmap.Copy(), config);

        public System.Threading.Tasks.Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) => System.Threading.Tasks.Task.Run(() => Compress(format, quality, stream));

        public bool Compress(CompressFormat format, int quality, Stream stream)
            => _bitmap.Encode(stream, format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Webp, quality);

        /// <summary>The picture of an encoded image (JPEG, PNG, ...), or null when it is none.</summary>
        internal static Bitmap Decode(Stream stream, BitmapFactory.Options options)
        {
            using var data = SKData.Create(stream);
            using var codec = data == null ? null : SKCodec.Create(data);
            if (codec == null)
                return null;
            if (options != null)
            {
                options.OutWidth = codec.Info.Width;
                options.OutHeight = codec.Info.Height;
                options.OutMimeType = "image/" + codec.EncodedFormat.ToString().ToLowerInvariant();
                if (options.InJustDecodeBounds)
                    return null;
            }
            var bitmap = SKBitmap.Decode(codec, codec.Info.WithColorType(SKColorType.Bgra8888).WithAlphaType(SKAlphaType.Premul));
            var sample = Math.Max(1, options?.InSampleSize ?? 1);
            if (bitmap != null && sample > 1)
            {
                var scaled = bitmap.Resize(new SKImageInfo(Math.Max(1, bitmap.Width / sample), Math.Max(1, bitmap.Height / sample), SKColorType.Bgra8888, SKAlphaType.Premul), SKFilterQuality.Medium);
                bitmap.Dispose();
                bitmap = scaled;
            }
            return bitmap == null ? null : new Bitmap(bitmap, Config.Argb8888);
        }

        public void Recycle() => IsRecycled = true;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _bitmap.Dispose();
            base.Dispose(disposing);
        }

        public enum Config { Alpha8 = 1, Rgb565 = 3, Argb4444 = 4, Argb8888 = 5 }

        public enum CompressFormat { Jpeg = 0, Png = 1, Webp = 2 }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; } = 1;
            public Bitmap.Config InPreferredConfig { get; set; } = Bitmap.Config.Argb8888;
            public bool InMutable { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
            public string OutMimeType { get; set; }
        }

        public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);

        public static Bitmap DecodeStream(Stream stream, Rect out_padding, Options options) => Bitmap.Decode(stream, options);

        public static Bitmap DecodeFile(string path) => DecodeFile(path, null);

        public static Bitmap DecodeFile(string path, Options options)
        {
            if (!File.Exists(path))
                return null;
            using var stream = File.OpenRead(path);
            return DecodeStream(stream, null, options);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options options) => DecodeStream(new MemoryStream(data, offset, length), null, options);
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => null;
    }

    public class SurfaceTexture : Java.Lang.Object
    {
        public SurfaceTexture(int tex_name) { }
        public void SetDefaultBufferSize(int width, int height) { }
        public void Release() { }
    }

    public class YuvImage : Java.Lang.Object
    {
        public YuvImage(byte[] yuv, ImageFormatType format, int width, int height, int[] strides) { }
        public bool CompressToJpeg(Rect rectangle, int quality, Stream stream) => true;
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; } = new Rect();
        public int Alpha { get; set; } = 255;
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public void SetBounds(int left, int top, int right, int bottom) => Bounds.Set(left, top, right, bottom);
        public virtual void Draw(Canvas canvas) { }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public void SetColorFilter(PorterDuffColorFilter filter) { }
        public void SetTint(int tint) { }
        public Drawable Mutate() => this;
        public virtual void InvalidateSelf() { }
        public bool SetState(int[] state_set) => false;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) => Color = color;
        public Color Color { get; set; }
    }

    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }
        public float CornerRadius { get; private set; }
        public int StrokeWidth { get; private set; }
        public Color StrokeColor { get; private set; }
        public ShapeType Shape { get; private set; }

        public void SetColor(int argb) => Color = new Color(argb);
        public void SetColor(Color color) => Color = color;
        public void SetCornerRadius(float radius) => CornerRadius = radius;
        public void SetCornerRadii(float[] radii) { }

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }

        public void SetShape(ShapeType shape) => Shape = shape;

        public enum ShapeType { Rectangle = 0, Oval = 1, Line = 2, Ring = 3 }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) => Bitmap = bitmap;
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) => Bitmap = bitmap;
        public Bitmap Bitmap { get; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    }

    public class ScaleDrawable : Drawable
    {
        public ScaleDrawable(Drawable drawable, Android.Views.GravityFlags gravity, float scale_width, float scale_height) => Drawable = drawable;
        public Drawable Drawable { get; }
        public int Level { get; set; }
        public bool SetLevel(int level) { Level = level; return true; }
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers) => Layers = layers;
        public Drawable[] Layers { get; }
    }

    public class StateListDrawable : Drawable
    {
        public void AddState(int[] state_set, Drawable drawable) { }
    }
}

namespace Android.Animation
{
    public class StateListAnimator : Java.Lang.Object
    {
    }

    public class Animator : Java.Lang.Object
    {
        public event EventHandler AnimationEnd;
        public virtual void Start() => AnimationEnd?.Invoke(this, EventArgs.Empty);
        public virtual void Cancel() { }
        public virtual Animator SetDuration(long duration) => this;
    }

    public class ValueAnimator : Animator
    {
        private float[] _values;

        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { _values = values };
        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { _values = Array.ConvertAll(values, v => (float)v) };

        public Java.Lang.Object AnimatedValue => new Java.Lang.Float(_values[_values.Length - 1]);
        public long Duration { get; set; }
        public event EventHandler<AnimatorUpdateEventArgs> Update;
        public override Animator SetDuration(long duration) { Duration = duration; return this; }

        /// <summary>Runs to the end at once: one update with the last value.</summary>
        public override void Start()
        {
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
            base.Start();
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) => Animation = animation;
            public ValueAnimator Animation { get; }
        }
    }
}
