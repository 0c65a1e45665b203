/*
 * Loads bulk reference data for one server in a single constructor call. It fetches users, density
 * points, countries, shop address data and operation groups one after another through adapters
 * from a shared web source. Before each fetch the progress callback receives a status text, so a
 * null callback throws at the first step. Results go into readonly fields that are set only here.
 */
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Services.Adapters;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace ALVITIA.Retail.Tourplanner.Models
{
    /// <summary>
    /// Provides all bulk data for faster processing
    /// </summary>
    public sealed class PreloadData
    {
        public readonly IReadOnlyList<UserModel> Users;
        public readonly IReadOnlyList<ListCountryModel> Countries;
        public readonly IReadOnlyList<DensityPoint> Densities;
        public readonly IReadOnlyList<Zip> Zips;
        public readonly IReadOnlyList<OperationGroupModel> OperationGroups;

        public PreloadData(Wrapper wrapper, ServerIdentifier server_id, Action<string> send_progress)
        {
            var source = new WebSource(wrapper);

            send_progress("Load users...");
            Users = source.GetService<UserAdapter>().GetBy(server_id, null, true);

            send_progress("Load densities...");
            // Stored values are divided by 100 and clamped to 0..100, so 2500 becomes 25 and 15000
            // is capped at 100. The radius is read as meters.
            Densities = source.GetService<TourplannerDensityAdapter>().GetBy(server_id, null, true)
                .Select(td => new DensityPoint(
                    td.tourplanner_density_operation_group_id,
                    td.tourplanner_density_title,
                    ((double)td.tourplanner_density_value / 100D).Clamp(0, 100),
                    Distance.FromMeters((long)td.tourplanner_density_radius_meters),
                    GeographicCoordinates.FromDoubles(td.tourplanner_density_geo_lat, td.tourplanner_density_geo_lng))
                  ).ToImmutableArray();

            send_progress("Load countries...");
            Countries = source.GetService<ListCountryAdapter>().GetBy(server_id, null, true);

            send_progress("Load shop address data...");
            // One entry is made per shop with its zip, city and location, so shops sharing a zip
            // give repeated entries.
            Zips = source.GetService<ShopAdapter>().GetBy(server_id, null, true)
                .Select(shop => new Zip(shop.shop_addr_zip, shop.shop_addr_city, shop.Location)).ToImmutableArray();

            send_progress("Load operation groups...");
            OperationGroups = source.GetService<OperationGroupAdapter>().GetBy(server_id, filter =>
            {
                // Keeps only groups starting on or after January 1 of the current local year.
                filter["operation_group_date_start >= ?"] = $"{DateTime.Now.Year}-01-01";
            }, true);
        }

    }

}
