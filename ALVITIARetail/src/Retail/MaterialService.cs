/*
 * Reads material rows through the base service's query builder, narrowed by shop, server or
 * material type, or by a linked action, visit action, request action, ticket action, survey action
 * or postool record. The shop lookups put only the shop condition into the query. They then apply
 * the server and type filters in memory to the returned array, and a server id of 0 skips the
 * server filter. The linked-record lookups return the newest rows first by stime.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    public sealed class MaterialService : AbstractService<MaterialModel>, IDivisionFilteredService<MaterialModel>
    {
        public IReadOnlyList<MaterialModel> GetByShopID(ServerIdentifier server_id, RowIdentifier shop_id) {
            // Only the shop condition goes into the query, so rows from every server are fetched
            // before the in-memory server filter below builds a new immutable array. Unlike GetBy,
            // this keeps rows that have a pickup time.
            var data = _getSelect().Where(row => row.material_shop_id == shop_id).ExecuteQuery();

            if (server_id != 0)
                data = data.Where(row => row.server_id == server_id).ToImmutableArray();

            return data;
        }

        /// <summary>
        /// Names the column that the division filtering interface uses to narrow this model by
        /// division.
        /// </summary>
        string IDivisionFilteredService<MaterialModel>._getFieldNameDivisionId() => "material_division_id";

        public IReadOnlyList<MaterialModel> GetBy(ServerIdentifier server_id, RowIdentifier shop_id, RowIdentifier type_material_id)
        {
            var data = _getSelect().Where(material => material.material_shop_id == shop_id).ExecuteQuery();

            if (server_id != 0)
            {
                data = data.Where(material => material.server_id == server_id).ToImmutableArray();
            }

            // A type id of 0 or below skips the type filter. For example, GetBy(0, shop, 0)
            // returns every row of that shop with no pickup time, on any server.
            if (type_material_id > 0)
            {
                data = data.Where(material => material.material_type_material_id == type_material_id).ToImmutableArray();
            }

            data = data.Where(material => material.material_time_pickup.IsNull()).ToImmutableArray();

            return data;
        }

        public IReadOnlyList<MaterialModel> GetByAction(ActionModel action)
        {
            // Rows come back newest first by stime. The lookups below follow the same pattern and
            // differ only in which foreign key column is compared with the given model's id.
            return _getSelect()
                .Where(material => material.material_action_id == action.id)
                .OrderByDescending(material => material.stime)
                .ExecuteQuery();
        }

        public IReadOnlyList<MaterialModel> GetByVisitAction(VisitActionModel visit_action)
        {
            return _getSelect()
                .Where(material => material.material_visit_action_id == visit_action.id)
                .OrderByDescending(material => material.stime)
                .ExecuteQuery();
        }

        public IReadOnlyList<MaterialModel> GetByRequestAction(RequestActionModel request_action)
        {
            return _getSelect()
                .Where(material => material.material_request_action_id == request_action.id)
                .OrderByDescending(material => material.stime)
                .ExecuteQuery();
        }

        public IReadOnlyList<MaterialModel> GetByTicketAction(TicketActionModel ticket_action)
        {
            return _getSelect()
                .Where(material => material.material_ticket_action_id == ticket_action.id)
                .OrderByDescending(material => material.stime)
                .ExecuteQuery();
        }

        public IReadOnlyList<MaterialModel> GetByFmsSurveyAction(FmsSurveyActionModel fms_survey_action)
        {
            return _getSelect()
                .Where(material => material.material_fms_survey_action_id == fms_survey_action.id)
                .OrderByDescending(material => material.stime)
                .ExecuteQuery();
        }

        public IReadOnlyList<MaterialModel> GetByPostool(PostoolModel postool)
        {
            return _getSelect()
                .Where(material => material.material_postool_id == postool.id)
                .OrderByDescending(material => material.stime)
                .ExecuteQuery();
        }
        /// <summary>
        /// Adds the same shop and null pickup time conditions that GetBy uses to queries built by
        /// the base class.
        /// </summary>
        protected override DatabaseQueries.DatabaseQuery<MaterialModel> FilterNonGenericOptions(DatabaseQueries.DatabaseQuery<MaterialModel> ds, ServerIdentifier server_id, RowIdentifier shop_id)
            => ds.Where(row => row.material_shop_id == shop_id && row.material_time_pickup.IsNull());
    }
}
