/*
 * Keeps a block of native memory holding 4 bytes per pixel, wrapped in an ISurface, and caches a
 * snapshot image of it. EnsureExists must be called before GetSurface or GetImage, since the
 * surface is null until then. The surface is rebuilt only when the size changes. GetImage takes a
 * new snapshot only when it is passed a generation number different from the one stored.
 */
using System.Runtime.InteropServices;

namespace ALVITIA.Skia
{
    public sealed class SkiaOffscreenBuffer
    {
        private readonly Wrapper _wrapper;
        private int _width;
        private int _height;
        private global::System.IntPtr _ptr;
        private ISurface _surface;
        private long _image_generation;
        private DrawImage _image;

        public SkiaOffscreenBuffer(Wrapper wrapper)
        {
            _wrapper = wrapper;
        }

        public void EnsureExists(int width, int height)
        {
            // On a size change the old surface is disposed and its memory freed before a new block
            // is allocated. Example: 100×50 allocates 4·100·50 = 20000 bytes. Calling again with
            // the same size keeps the existing surface.
            if (width != _width || height != _height)
            {
                _width = width;
                _height = height;
                (_surface as global::System.IDisposable)?.Dispose();
                Marshal.FreeCoTaskMem(_ptr);
                _ptr = Marshal.AllocCoTaskMem(4 * width * height);
                _surface = Surfaces.Create(_wrapper, width, height, _ptr);
            }
        }

        public ISurface GetSurface()
        {
            return _surface;
        }

        public DrawImage GetImage(long generation)
        {
            // Repeated calls with the same generation return the same image. A first call with
            // generation 0 matches the field's initial value and returns null.
            if (_image_generation != generation)
            {
                _image_generation = generation;
                _image = _surface.Canvas.Snapshot();
            }

            return _image;
        }
    }
}
