// Stand-in for Android's PDF classes (Android.Graphics.Pdf, Android.Print, Android.Print.Pdf):
// the members AndroidPdfHelper calls. The host's renderer draws pages; this one counts the pages of
// the file (its "/Type /Page" objects) and gives each the size of its /MediaBox (or US Letter), and
// leaves the bitmap as it is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Android.OS;

namespace Android.Graphics.Pdf
{
    public enum PdfRenderMode { ForDisplay = 1, ForPrint = 2 }

    public sealed class PdfRenderer : Java.Lang.Object
    {
        private readonly List<(int Width, int Height)> _pages = new List<(int, int)>();

        public PdfRenderer(ParcelFileDescriptor input)
        {
            var text = System.IO.File.ReadAllText(input.File.AbsolutePath, System.Text.Encoding.Latin1);
            foreach (Match m in Regex.Matches(text, @"/Type\s*/Page(?!s)(?<rest>[^>]*)"))
            {
                var box = Regex.Match(m.Groups["rest"].Value, @"/MediaBox\s*\[\s*([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)");
                _pages.Add(box.Success
                    ? ((int)(double.Parse(box.Groups[3].Value, CultureInfo.InvariantCulture) - double.Parse(box.Groups[1].Value, CultureInfo.InvariantCulture)),
                       (int)(double.Parse(box.Groups[4].Value, CultureInfo.InvariantCulture) - double.Parse(box.Groups[2].Value, CultureInfo.InvariantCulture)))
                    : (612, 792));
            }
        }

        public int PageCount => _pages.Count;

        public Page OpenPage(int index) => new Page(_pages[index].Width, _pages[index].Height);

        public void Close() { }

        public sealed class Page : Java.Lang.Object
        {
            internal Page(int width, int height) { Width = width; Height = height; }
            public int Width { get; }
            public int Height { get; }
            public void Render(Bitmap destination, Rect dest_clip, Matrix transform, PdfRenderMode render_mode) { }
            public void Close() { }
        }
    }
}

namespace Android.Print
{
    public sealed class PrintAttributes : Java.Lang.Object { }
}

namespace Android.Print.Pdf
{
    public class PrintedPdfDocument : Java.Lang.Object { }
}
