/*
 * Records a lasso-style selection drawn on a map. The constructor takes the first point, Add
 * appends points until End closes the ring, and End then fixes the polygon and the list of rollout
 * shops lying inside it. After End, GetPolygon, GetShops, ContainsPoint and ContainsShop work from
 * that frozen state. Before End, both contain checks return false. Inside tests use the even-odd
 * ray casting rule, treating latitude and longitude as plane coordinates.
 */
using ALVITIA.Models;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Retail.Tourplanner.Algorithm;

namespace ALVITIA.Retail.Tourplanner.Maps
{
    public sealed class MapSelection
    {
        private static long _id_counter;
        private readonly TourplannerContext _context;
        private readonly List<GeographicCoordinates> _coords;
        private ImmutableArray<GeographicCoordinates> _polygon;
        private ImmutableArray<RolloutShop> _shops;
        private ImmutableHashSet<ShopIdentifier> _shops_ids;
        private bool _is_finished;

        /// <summary>
        /// Each instance takes the next value of a counter shared by all instances, so the first
        /// selection created has Id 1.
        /// </summary>
        private readonly long _id = ++_id_counter;
        public long Id => _id;

        public bool IsFinished => _is_finished;

        /// <summary>
        /// The label is computed on each read from the selection's current position in the context
        /// list, so it follows that position; the third entry reads "Auswahl 3".
        /// </summary>
        public string Name => $"Auswahl {_context.CurrentMapSelections.IndexOf(this) + 1}";

        public MapSelection(TourplannerContext context, GeographicCoordinates startPoint)
        {
            _context = context;
            _coords = new List<GeographicCoordinates>(new[] { startPoint });
        }

        public void Add(GeographicCoordinates c)
        {
            if (IsFinished) { return; }
            _coords.Add(c);
        }

        public void End()
        {
            _is_finished = true;
            // Repeating the start point makes the last edge run back to the first vertex.
            _coords.Add(_coords.FirstOrDefault()); // close the loop

            _polygon = _coords.ToImmutableArray();
            // Shops are tested once here and stored as an immutable array, so GetShops and
            // ContainsShop reflect the shops present when End ran.
            _shops = _context.Rollout.Shops.Where(s => _isPointInPolygon(_polygon, s.Location)).ToImmutableArray();
            _shops_ids = _shops.Select(s => s.shop_id).ToImmutableHashSet();
        }

        public ImmutableArray<RolloutShop> GetShops()
        {
            return _shops;
        }

        public ImmutableArray<GeographicCoordinates> GetCoords()
        {
            return _coords.ToImmutableArray();
        }

        public ImmutableArray<GeographicCoordinates> GetPolygon()
        {
            return _polygon;
        }

        private static bool _isPointInPolygon(ImmutableArray<GeographicCoordinates> polygon, GeographicCoordinates testPoint)
        {
            bool result = false;
            // j starts at the last vertex so that the first edge examined joins the last vertex to
            // the first.
            int j = polygon.Count() - 1;
            for (int i = 0; i < polygon.Length; i++)
            {
                // The half-open comparison counts a vertex lying exactly on the test latitude once
                // and skips horizontal edges, which keeps the divisor below nonzero.
                if ((polygon[i].Lat < testPoint.Lat && polygon[j].Lat >= testPoint.Lat) ||
                    (polygon[j].Lat < testPoint.Lat && polygon[i].Lat >= testPoint.Lat))
                {
                    // This is the longitude where the edge crosses the test latitude, and a
                    // crossing west of the point flips the result. For a square with corners at
                    // lat/lng 0 and 10, point (5,5) crosses only the lng 0 edge, so one flip gives
                    // inside.
                    if (polygon[i].Lng + (testPoint.Lat - polygon[i].Lat) / (polygon[j].Lat - polygon[i].Lat) * (polygon[j].Lng - polygon[i].Lng) < testPoint.Lng)
                    {
                        result = !result;
                    }
                }
                j = i;
            }
            return result;
        }

        public bool ContainsPoint(GeographicCoordinates testPoint)
        {
            if (!_is_finished) { return false; }
            return _isPointInPolygon(_polygon, testPoint);
        }
        public bool ContainsShop(RolloutShop s)
        {
            if (!IsFinished) { return false; }
            return _shops_ids.Contains(s?.shop_id ?? 0);
        }
    }
}
