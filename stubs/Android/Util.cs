// Stand-in for Mono.Android's Android.Util (Log, DisplayMetrics, TypedValue, attribute sets) and
// Android.Content.Res.ColorStateList. Log writes to the console, as logcat is not here.
using System;

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2160;
        public float Density { get; set; } = 2.75f;
        public float ScaledDensity { get; set; } = 2.75f;
        public DisplayMetricsDensity DensityDpi { get; set; } = (DisplayMetricsDensity)440;
        public float Xdpi { get; set; } = 440;
        public float Ydpi { get; set; } = 440;

        public void SetTo(DisplayMetrics o)
        {
            WidthPixels = o.WidthPixels;
            HeightPixels = o.HeightPixels;
            Density = o.Density;
            ScaledDensity = o.ScaledDensity;
            DensityDpi = o.DensityDpi;
            Xdpi = o.Xdpi;
            Ydpi = o.Ydpi;
        }
    }

    public enum DisplayMetricsDensity { Low = 120, Medium = 160, High = 240, Xhigh = 320, Xxhigh = 480, Xxxhigh = 640 }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Px => value,
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            ComplexUnitType.Pt => value * metrics.Xdpi / 72,
            ComplexUnitType.In => value * metrics.Xdpi,
            ComplexUnitType.Mm => value * metrics.Xdpi / 25.4f,
            _ => 0,
        };
    }

    public enum LogPriority { Verbose = 2, Debug = 3, Info = 4, Warn = 5, Error = 6, Assert = 7 }

    public static class Log
    {
        private static int _write(string level, string tag, string msg)
        {
            Console.WriteLine($"{level}/{tag}: {msg}");
            return 0;
        }

        public static int Verbose(string tag, string msg) => _write("V", tag, msg);
        public static int Debug(string tag, string msg) => _write("D", tag, msg);
        public static int Info(string tag, string msg) => _write("I", tag, msg);
        public static int Warn(string tag, string msg) => _write("W", tag, msg);
        public static int Error(string tag, string msg) => _write("E", tag, msg);
        public static int Wtf(string tag, string msg) => _write("F", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => _write("D", tag, string.Format(format, args));
        public static int Info(string tag, string format, params object[] args) => _write("I", tag, string.Format(format, args));
        public static int Warn(string tag, string format, params object[] args) => _write("W", tag, string.Format(format, args));
        public static int Error(string tag, string format, params object[] args) => _write("E", tag, string.Format(format, args));
    }

    public class Size : Java.Lang.Object
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class SparseArray : Java.Lang.Object
    {
    }
}

namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) => DefaultColor = colors.Length > 0 ? colors[0] : 0;

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(new[] { new int[0] }, new[] { (int)color });
    }
}
