using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Forms;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// The sizes a camera offers, grouped by aspect ratio; each group is sorted from the smallest
    /// size to the largest.
    /// </summary>
    public sealed class ResolutionMap
    {
        private readonly Dictionary<AspectRatio, ImmutableSortedSet<Resolution>> _map = new Dictionary<AspectRatio, ImmutableSortedSet<Resolution>>();

        /// <summary>
        /// Number of aspect ratios held.
        /// </summary>
        public int Count => _map.Count;

        /// <summary>
        /// Adds the size to the group of its ratio; false if that group already holds it.
        /// </summary>
        public bool Add(Resolution resolution)
        {
            var ratio = resolution.GetAspectRatio();
            if (_map.TryGetValue(ratio, out var resolutions))
            {
                if (resolutions.Contains(resolution))
                {
                    return false;
                }
                _map[ratio] = resolutions.Add(resolution);
                return true;
            }
            _map[ratio] = ImmutableSortedSet.Create(resolution);
            return true;
        }

        public void Remove(AspectRatio ratio)
        {
            _map.Remove(ratio);
        }

        public void Clear()
        {
            _map.Clear();
        }

        /// <summary>
        /// A snapshot of the ratios, smallest first: the map may change while it is walked.
        /// </summary>
        public ImmutableSortedSet<AspectRatio> GetRatios()
        {
            return _map.Keys.ToImmutableSortedSet();
        }

        /// <summary>
        /// The sizes of the ratio, smallest first; null when the camera offers none of it.
        /// </summary>
        public ImmutableSortedSet<Resolution> GetResolutions(AspectRatio ratio)
        {
            return ratio is not null && _map.TryGetValue(ratio, out var resolutions) ? resolutions : null;
        }

        public override string ToString()
        {
            return string.Join(", ", GetRatios().Select(ratio => ratio + " [" + string.Join(", ", _map[ratio]) + "]"));
        }
    }
}
