/*
 * Holds the points and offsets of one drag step: the start point, the previous point, the current
 * point, and the offsets from the start and from the previous point.
 */
namespace ALVITIA.Skia
{
    public class SkiaDragEventArgs
    {
        public DrawPoint PointOrigin { get; set; }
        public DrawPoint PointPrevious { get; set; }
        public DrawPoint PointCurrent { get; set; }
        public DrawSize DiffOrigin { get; set; }
        public DrawSize DiffPrevious { get; set; }
    }
}
