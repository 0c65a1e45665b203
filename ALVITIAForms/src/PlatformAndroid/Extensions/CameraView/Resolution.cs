using System;
using ALVITIA.Forms;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// A preview or picture size of a camera in pixels; sizes sort by area, then width, so the
    /// smallest comes first.
    /// </summary>
    public sealed class Resolution : IComparable<Resolution>
    {
        public Resolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public AspectRatio GetAspectRatio()
        {
            return new AspectRatio(Width, Height);
        }

        public int CompareTo(Resolution other)
        {
            if (other is null)
            {
                return 1;
            }
            var by_area = ((long)Width * Height).CompareTo((long)other.Width * other.Height);
            return by_area != 0 ? by_area : Width.CompareTo(other.Width);
        }

        public override string ToString()
        {
            return Width + "x" + Height;
        }
    }
}
