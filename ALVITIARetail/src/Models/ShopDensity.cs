/*
 * Turns a set of shops into one density row per postal code for an operation group, and reads a
 * density at any point from weighted points. CalculateDensity hashes the shops' distinct external
 * ids and reruns the calculation only when that hash differs from the one kept in settings under a
 * key built from the group name. The calculation counts each shop's neighbors within 50 km and
 * scales those counts by the 85th-percentile count. It then derives a radius per shop and
 * aggregates per zip, updating, creating or soft-deleting rows and saving only dirty ones.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Collections.Generic;
using System;
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Retail.Adapters;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Services.Adapters;
using ALVITIA.Models;
using ALVITIA.Crypto;
using ALVITIA.Framework;
using ALVITIA.MoreLinq;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// Immutable input for FindDensity: a normalized value that fades out linearly to zero at
    /// Radius around Coordinates.
    /// </summary>
    public sealed class DensityPoint
    {
        public readonly OperationGroupIdentifier OperationGroupId;
        public readonly string Title;
        public readonly double ValueNormalized;
        public readonly Distance Radius;
        public readonly GeographicCoordinates Coordinates;

        public DensityPoint(RowIdentifier group_id, string title, 
                double value, Distance radius, GeographicCoordinates geo)
        {
            OperationGroupId = (OperationGroupIdentifier)group_id;
            Title = title;
            ValueNormalized = value;
            Radius = radius;
            Coordinates = geo;
        }
    }

    public static class DensityExtensions
    {
        /// <summary>
        /// Each point contributes linearly less towards its radius edge: value 0.8, radius 10,000
        /// m, location 2,500 m away gives 0.8 × 0.75 = 0.6. Only points strictly inside their
        /// radius count, and the highest contribution wins; with none near, the density is 0.
        /// </summary>
        public static double FindDensity(this IReadOnlyList<DensityPoint> list, GeographicCoordinates location)
        {
            return list
                .Where(p => p.Coordinates.Distance(location) < p.Radius)
                .Select(p => p.ValueNormalized * (1.0 - (double)p.Coordinates.Distance(location).Meters / (double)p.Radius.Meters))
                .DefaultIfEmpty(0.0)
                .Max();
        }
    }

    public static class ShopDensity
    {
        public static Dictionary<ShopIdentifier, double> DensityMap = new Dictionary<ShopIdentifier, double>
        {
        };

        /// <summary>
        /// Per-shop working state for one calculation run. The address fields are fixed at
        /// construction, while NeighborCount, Density and DensityRadius are filled in that order by
        /// successive passes, each pass reading the values of the one before.
        /// </summary>
        private sealed class ShopDensityInfo
        {
            public readonly ShopModel Shop;
            public readonly GeographicCoordinates Location;
            public readonly string Zip;
            public readonly string City;
            public readonly string CityClean;

            public int NeighborCount;
            public double Density;
            public long DensityRadius;

            public ShopDensityInfo(ShopModel shop)
            {
                Shop = shop;
                Location = shop.Location;
                // A null result becomes an empty string, so shops without a usable zip group
                // together under the empty zip and the row's zip is never null.
                Zip = shop.shop_addr_zip.GetCleanUserName() ?? string.Empty;
                // City keeps the trimmed spelling that is stored on the row, while CityClean is
                // used only to pick the majority city within a zip.
                City = shop.shop_addr_city.Trim();
                CityClean = shop.shop_addr_city.GetCleanUserName() ?? string.Empty;
            }
        }

        /// <summary>
        /// Shared by every call, so only one density calculation and settings update runs at a time
        /// across all operation groups.
        /// </summary>
        private static object _lock = new object();

        public static ImmutableArray<TourplannerDensityModel> CalculateDensity(AdapterSource source, OperationGroupModel operation_group, IReadOnlyList<ShopModel> shops, IReadOnlyList<TourplannerDensityModel> existing_tourplanner_densities)
        {
            lock (_lock) {

                // With no shops nothing is recalculated or soft-deleted, and the stored hash is
                // left as it was.
                if (shops.Count == 0) {
                    return existing_tourplanner_densities.ToImmutableArray();
                }
                string settings_key = "dk.tourplanner.density[operation_group_name=\"" + operation_group.operation_group_name + "\"]";
                // Duplicates are removed and ids sorted before hashing, so shop order and repeated
                // shops do not change the hash; only a change in the set of external ids triggers
                // a recalculation.
                string hash = operation_group.Wrapper.Get<ICryptographyService>().SHA256(shops.Select(s => s.shop_ext_id1!).Distinct().OrderBy(i => i).Join(","));

                var old_hash = (string)source.Wrapper.Settings().Get(settings_key);

                if (hash != old_hash) {
                    var value = _calculateDensity(source, operation_group, shops, existing_tourplanner_densities);
                    // The hash is stored only after the calculation returns, so if it throws, the
                    // next call still sees the old hash and tries again.
                    source.Wrapper.Settings().Set(settings_key, hash);
                    return value;
                }

                return existing_tourplanner_densities.ToImmutableArray();
            }
        }

        private static ImmutableArray<TourplannerDensityModel> _calculateDensity(
            AdapterSource source,
            OperationGroupModel operation_group,
            IReadOnlyList<ShopModel> shops,
            IReadOnlyList<TourplannerDensityModel> existing_tourplanner_densities)
        {
            Distance max_neighbor_radius = Distance.FromMeters(50_000);
            var shopInfos = shops.Select(s => new ShopDensityInfo(s)).ToArray();


            foreach (var shop_info in shopInfos)
            {
                // Each shop counts itself at distance zero, so NeighborCount is at least 1. This
                // pass compares every pair, so its cost grows with the square of the shop count.
                var neighbor_count = shopInfos.Count(s => s.Location.Distance(shop_info.Location) < max_neighbor_radius);
                shop_info.NeighborCount = neighbor_count;
            }

            var neighborCounts = shopInfos.Select(s => s.NeighborCount).OrderBy(i => i).ToArray();
            // Takes the 85th-percentile count as the reference. With 10 shops, floor(8.5) = 8
            // entries are skipped, giving the ninth smallest count. For a non-empty list the index
            // is always below the length.
            var neighborCount = neighborCounts.Skip((int)Math.Floor(neighborCounts.Length * 0.85)).FirstOrDefault();
            // Keeps the division below from using zero, which FirstOrDefault would return for an
            // empty array.
            if (neighborCount < 1) {
                neighborCount = 1;
            }

            foreach (var shop_info in shopInfos)
            {
                // Density is relative to the reference, so shops above the percentile exceed 1: 12
                // neighbors against a reference of 8 gives 1.5.
                shop_info.Density = (double)(shop_info.NeighborCount) / (double)(neighborCount);
            }

            foreach (var shop_info in shopInfos)
            {
                // The radius is the farthest distance, within 50 km, to a shop whose density is at
                // least 75% of this one's. The shop itself always qualifies at distance zero, so
                // the sequence is never empty and a lone shop gets radius 0.
                shop_info.DensityRadius = shopInfos
                    .Where(s => s.Location.Distance(shop_info.Location) < max_neighbor_radius)
                    .Where(s => s.Density >= shop_info.Density * 0.75)
                    .Select(s => s.Location.Distance(shop_info.Location).Meters)
                    .MaxBy(d => d);
            }

            var tourplanner_densities = new List<TourplannerDensityModel>();
            var keys = new HashSet<string>();

            // One row per zip; keys collects every zip that still has shops, for the soft-delete
            // pass at the end.
            foreach (var group in shopInfos.GroupBy(s => s.Zip))
            {
                string zip = group.Key;

                // Existing rows are matched by zip alone. If none matches, a new row is created
                // for the group's server and tied to this operation group.
                TourplannerDensityModel tourplanner_density = existing_tourplanner_densities.FirstOrDefault(td => td.tourplanner_density_addr_zip == zip)!;

                if (tourplanner_density == null) {
                    tourplanner_density = source.GetService<TourplannerDensityAdapter>().Create(operation_group.server_id);
                    tourplanner_density.tourplanner_density_addr_zip = zip;
                    tourplanner_density.tourplanner_density_operation_group_id = operation_group.id;
                }
                keys.Add(zip);
                tourplanner_densities.Add(tourplanner_density);

                // The row sits at the mean position of the zip's shops, rounded to four decimal
                // places.
                double lat = Math.Round(group.Average(s => s.Location.ToDoubles().Lat), 4);
                double lng = Math.Round(group.Average(s => s.Location.ToDoubles().Lng), 4);

                var coordinates = GeographicCoordinates.FromDoubles(lat, lng);



                // Picks the CityClean value shared by the most shops in the zip and takes the
                // trimmed City of the first shop in that group, so the stored name keeps that
                // shop's spelling.
                string city_clean = group.GroupBy(s => s.CityClean).MaxBy(g => g.Count()).First().City;

                var key = zip + " " + city_clean;

                // The highest shop density in the zip as a percentage, so 1.5 becomes 150.
                int density_value = (int)Math.Round(100.0 * group.Max(s => s.Density));

                // Averages the shop radii, clamps the result to 2 to 100 km and rounds it up to a
                // multiple of 2 km. An average of 7,300 m gives ceil(3.65) × 2,000 = 8,000 m, and
                // 500 m is raised to 2,000 m.
                int density_radius_meters = (int)Math.Ceiling((int)group.Average(s => s.DensityRadius).Clamp(2_000.0, 100_000.0) / 2_000.0) * 2_000;

                // Each field is assigned only when it differs, and the row is saved only when
                // IsDirty reports a change.
                if (tourplanner_density.tourplanner_density_geo_lat != lat) {
                    tourplanner_density.tourplanner_density_geo_lat = lat;
                }
                if (tourplanner_density.tourplanner_density_geo_lng != lng) {
                    tourplanner_density.tourplanner_density_geo_lng = lng;
                }
                if (tourplanner_density.tourplanner_density_addr_city != city_clean) {
                    tourplanner_density.tourplanner_density_addr_city = city_clean;
                }
                if (tourplanner_density.tourplanner_density_title != city_clean) {
                    tourplanner_density.tourplanner_density_title = city_clean;
                }
                if (tourplanner_density.tourplanner_density_value != density_value) {
                    tourplanner_density.tourplanner_density_value = density_value;
                }
                if (tourplanner_density.tourplanner_density_radius_meters != density_radius_meters) {
                    tourplanner_density.tourplanner_density_radius_meters = density_radius_meters;
                }

                // A zip that has shops again gets its soft-deleted row revived.
                if (tourplanner_density.is_deleted != 0) {
                    tourplanner_density.is_deleted = 0;
                }

                if (tourplanner_density.IsDirty) {
                    tourplanner_density.Save();
                }
            }

            // Rows whose zip no longer has any shop are soft-deleted and saved. They are left out
            // of the returned array, which holds only rows for current zips.
            foreach (var tourplanner_density in existing_tourplanner_densities)
            {
                if (!keys.Contains(tourplanner_density.tourplanner_density_addr_zip!)) {
                    if (tourplanner_density.is_deleted != 1) {
                        tourplanner_density.is_deleted = 1;
                    }

                    if (tourplanner_density.IsDirty) {
                        tourplanner_density.Save();
                    }
                }
            }


            return tourplanner_densities.ToImmutableArray();
        }
    }
}
