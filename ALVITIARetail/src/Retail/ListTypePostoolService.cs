/*
 * Builds filtered queries over the postool type lookup table. GetBy starts from the base select
 * with distinct rows ordered by id, then chains one Where per supplied filter, so all given
 * filters must match together. The division column name is supplied separately for division
 * filtering.
 */
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Standard;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public sealed class ListTypePostoolService :
        AbstractService<ListTypePostoolModel>, 
        IServerFilteredService,
        IDivisionFilteredService<ListTypePostoolModel>
    {
        /// <summary>
        /// Explicit interface implementation, so this column name is reachable only through
        /// IDivisionFilteredService, not on the service itself.
        /// </summary>
        string IDivisionFilteredService<ListTypePostoolModel>._getFieldNameDivisionId() => "type_postool_division_id";

        public override LookupMode LookupMode => LookupMode.LookupTable;

        /// <summary>
        /// Every filter left at its default is not applied; results are distinct and ordered by id.
        /// </summary>
        public IReadOnlyList<ListTypePostoolModel> GetBy(
            ServerIdentifier server_id,
            RowIdentifier division_id = default,
            RowIdentifier division_sub_id = default,
            string? type_postool_group = null,
            string? type_postool_generation = null,
            bool? type_postool_show_in_inquiry = default)
        {
            // Each filter below is chained onto this query and ExecuteQuery runs the result once
            // at the end.
            var query = _getSelect()
                .Distinct()
                .OrderBy(ltp => ltp.id);

            if (division_id != default)
            {
                query = query.Where(list_type_postool => list_type_postool.type_postool_division_id == division_id);
            }

            if (division_sub_id != default)
            {
                query = query.Where(list_type_postool => list_type_postool.type_postool_division_sub_id == division_sub_id);
            }

            // Whitespace-only text counts as no filter, so a group of "  " matches every group.
            if (!string.IsNullOrWhiteSpace(type_postool_group))
            {
                query = query.Where(list_type_postool => list_type_postool.type_postool_group == type_postool_group);
            }

            if (!string.IsNullOrWhiteSpace(type_postool_generation))
            {
                query = query.Where(list_type_postool => list_type_postool.type_postool_generation == type_postool_generation);
            }

            // Any non-null value narrows the result to rows with show_in_inquiry
            // equal to 1 for true or 0 for false.
            if (type_postool_show_in_inquiry != null)
            {
                // Computed outside the lambda so the predicate compares against a plain int
                // instead of the nullable bool.
                var show_in_inquiry = type_postool_show_in_inquiry.Value ? 1 : 0;
                query = query.Where(list_type_postool => list_type_postool.type_postool_show_in_inquiry == show_in_inquiry);
            }

            // Filters combine with AND; e.g. division 3 and group "A" returns only rows matching
            // both.
            return query.ExecuteQuery();
        }
    }
}
