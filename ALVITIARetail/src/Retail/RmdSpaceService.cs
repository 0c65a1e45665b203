/*
 * Data service for RmdSpaceModel rows offering three lookups: by shop, by exact serial, and by
 * serial prefix search. The serial lookups upper-case their input before comparing.
 */
using System;
using System.Collections.Generic;
using ALVITIA.Framework;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Immutable;
using Newtonsoft.Json;
using ALVITIA.Models;
using ALVITIA.DatabaseQueries.Extensions;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using ALVITIA.DataSources;
using ALVITIA.DatabaseQueries;

namespace ALVITIA.Retail
{
    public class RmdSpaceService : AbstractService<RmdSpaceModel>
    {
        public IReadOnlyList<RmdSpaceModel> GetByShopID(ServerIdentifier server_id, RowIdentifier shop_id)
        {
            var result = _getSelect().Where(row => row.rmd_space_shop_id == shop_id).ExecuteQuery();

            // The server narrowing happens in memory after the shop query; ServerIdentifier.Null
            // keeps all servers.
            if (server_id != ServerIdentifier.Null)
            {
                result = result.Where(row => row.server_id == server_id).ToImmutableArray();
            }

            return result;
        }



        public RmdSpaceModel GetBySerial(string rmd_space_serial)
        {
            RmdSpaceModel result;

            // Null or blank serials return null without running a query.
            if (string.IsNullOrWhiteSpace(rmd_space_serial))
            {
                result = null;
            }
            else
            {
                var rmd_space_serial_search = rmd_space_serial != null ? rmd_space_serial.ToUpperInvariant() : string.Empty;

                // The comparison is exact against the upper-cased input, so only stored serials in
                // upper case can match; the first match or null is returned.
                result = _getSelect().Where(rmd_space => rmd_space.rmd_space_serial == rmd_space_serial_search).ExecuteQuery().FirstOrDefault();
            }

            return result;
        }



        public IReadOnlyList<RmdSpaceModel> SearchBySerial(string search_term, int limit)
        {
            if (search_term == null)
            {
               search_term = string.Empty;
            }

            // For example, "ab12, cd" splits into "ab12", "" and "cd", and the blank piece is
            // dropped. A null or blank term leaves no filters, so only the limit applies.
            var search_terms = search_term.Split(new char[] { ' ', ',', ';' }).Where(s => string.IsNullOrWhiteSpace(s) == false).ToArray();
            // The limit is set on the query before the prefix filters are added.
            DatabaseQuery<RmdSpaceModel> search = _getSelect().Take(limit);

            foreach (var term in search_terms)
            {
                var term_search = term.ToUpperInvariant();
                // Each term adds its own Where, so a row must pass every term's ordinal prefix
                // test on its upper-cased form.
                search = search.Where(p => p.rmd_space_serial.StartsWith(term_search, StringComparison.Ordinal));
            }
            
            // Rows are ordered by SearchRanking against the terms, highest first.
            return search.ExecuteQuery().Sort(sort_order: SortOrder.Descending, order: p => p.SearchRanking(search_terms)).ToImmutableArray();
        }
    }
}
