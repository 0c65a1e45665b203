using System;
using System.Collections.Generic;

namespace ALVITIA
{
    public static class GeographicCoordinatesExtensions
    {
        /// <summary>
        /// The mean latitude and longitude of the selected points (fine for points of one region).
        /// </summary>
        public static GeographicCoordinates Average<T>(this IEnumerable<T> source, Func<T, GeographicCoordinates> selector)
        {
            double lat = 0d, lng = 0d;
            var count = 0;
            foreach (var item in source)
            {
                var point = selector(item);
                lat += point.Lat;
                lng += point.Lng;
                count++;
            }
            if (count == 0)
            {
                throw new InvalidOperationException("Sequence contains no elements");
            }
            return new GeographicCoordinates(lat / count, lng / count);
        }
    }
}
