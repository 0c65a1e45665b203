/*
 * Passes a paint target to paint handlers as two read-only fields: the surface to draw on and its
 * DrawInfo.
 */
namespace ALVITIA.Skia
{
    public sealed class SkiaPaintEventArgs
    {
        public readonly ISurface Surface;
        public readonly DrawInfo Info;

        public SkiaPaintEventArgs(ISurface surface, DrawInfo info)
        {
            Surface = surface;
            Info = info;
        }
    }
}
