/*
 * Loads a rollout from the server for one operation group and plan, then hands the results to the
 * Rollout base constructor. Before any query runs, the fetch marks the operation group as using
 * the tourplanner and links it to the plan, saving the group when either value changes. It then
 * reads tours, starting points, teams, operations, operation-shop links, shops, density points,
 * tourplanner shops, users and staff users. Shops depend on links and links on operations, so an
 * empty step leaves every later step in that chain empty without a query.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Standard;
using ALVITIA.Retail.Adapters;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Services.Adapters;

namespace ALVITIA.Models
{
	public sealed class RolloutFromWeb
		: Rollout
	{
		public RolloutFromWeb(RolloutDefinition definition, TourplannerPlanModel plan, ALVITIA.Retail.Tourplanner.Models.PreloadData global_data)
			: base(definition, plan, global_data, _fetch(definition.OperationGroup, plan))
		{
		}

		/// <summary>
		/// Fetches everything again from the server, including the group updates and any
		/// tourplanner-shop creation done during construction.
		/// </summary>
		public override Rollout Refresh()
		{
			return new RolloutFromWeb(Definition, Plan, GlobalData);
		}

		private static RolloutInput _fetch(OperationGroupModel operation_group, TourplannerPlanModel plan)
		{
			ALVITIA.Standard.ServerIdentifier server_id = operation_group.server_id;
			// An operation group without an adapter source cannot be loaded, so this throws before
			// anything is saved.
			AdapterSource adapter_source = operation_group.GetService().Source ?? throw new System.ArgumentNullException("AdapterSource");

			// Only an unset plan id is filled in; a group already linked to a different plan keeps
			// that link.
			if(operation_group.operation_group_tourplanner_plan_id == ALVITIA.Standard.RowIdentifier.Zero)
			{
				operation_group.operation_group_tourplanner_plan_id = plan.id;
				operation_group.Save();
			}

			if(operation_group.operation_group_use_tourplanner != 1)
			{
				operation_group.operation_group_use_tourplanner = 1;
				operation_group.Save();
			}

			ImmutableArray<TourplannerTourModel> ttms = adapter_source.GetService<TourplannerTourAdapter>().GetBy
			(
				server_id: server_id,
				filter_func: filter =>
				{
					filter["tourplanner_tour_operation_group_id = ?"] = operation_group.id.ToString();
				},
				raw: true
			).ToImmutableArray();

			ImmutableArray<TourplannerStartingpointModel> tspms = adapter_source.GetService<TourplannerStartingpointAdapter>().GetBy
			(
				server_id: server_id,
				filter_func: filter =>
				{
					filter["tourplanner_startingpoint_operation_group_id = ?"] = operation_group.id.ToString();
					filter["tourplanner_startingpoint_tourplanner_plan_id = ?"] = plan.id.ToString();
				},
				raw: true
			).ToImmutableArray();

			ImmutableArray<TourplannerTeamModel> ttms2 = adapter_source.GetService<TourplannerTeamAdapter>().GetBy
			(
				server_id: server_id,
				filter_func: filter =>
				{
					filter["tourplanner_team_operation_group_id = ?"] = operation_group.id.ToString();
					filter["tourplanner_team_tourplanner_plan_id = ?"] = plan.id.ToString();
				},
				raw: true
			).ToImmutableArray();

			ImmutableArray<OperationModel> operations = adapter_source.GetService<OperationAdapter>().GetBy
			(
				server_id: server_id,
				filter_func: filter =>
				{
					filter["operation_group_id  = ?"] = operation_group.id.ToString();
				},
				raw: true
			).ToImmutableArray();

			ImmutableArray<OperationShopModel> operation_shops = ImmutableArray<OperationShopModel>.Empty;
			// With no operations the link query is skipped, which avoids building an IN filter
			// from an empty list.
			if(operations.Length > 0)
			{
				operation_shops = adapter_source.GetService<OperationShopAdapter>().GetBy
				(
					server_id: server_id,
					filter_func: filter =>
					{
						filter["operation_id IN (?)"] = operations.Select(o => (long)o.id).Join(",");
					},
					raw: true
				).ToImmutableArray();
			}

			// Stays empty when no operation links a shop, so the IN filter is never given an empty
			// list.
			ImmutableArray<ShopModel> shops = ImmutableArray<ShopModel>.Empty;
			if(operation_shops.Length > 0)
			{
				shops = adapter_source.GetService<ShopAdapter>().GetBy
				(
					server_id: server_id,
					filter_func: filter =>
					{
						filter["shop_id IN (?)"] = operation_shops.Select(o => o.operation_shop_shop_id).Join(",");
					},
					raw: true
				).ToImmutableArray();
			}

			ImmutableArray<TourplannerDensityModel> tdmo = adapter_source.GetService<TourplannerDensityAdapter>().GetBy
			(
				server_id: server_id,
				filter_func: filter =>
				{
					filter["tourplanner_density_operation_group_id = ?"] = operation_group.id.ToString();
				},
				raw: true
			).ToImmutableArray();
			// Stored density rows go through ShopDensity.CalculateDensity together with the
			// fetched shops before conversion, so the density points can differ from the stored
			// rows.
			tdmo = ShopDensity.CalculateDensity(adapter_source, operation_group, shops, tdmo);
			ImmutableArray<DensityPoint> density_points = tdmo.Select(td => new DensityPoint(
				group_id: td.tourplanner_density_operation_group_id,
				title: td.tourplanner_density_title,
				value: (td.tourplanner_density_value / 100d).Clamp(0, 100),
				radius: Distance.FromMeters(td.tourplanner_density_radius_meters),
				geo: GeographicCoordinates.FromDoubles(td.tourplanner_density_geo_lat, td.tourplanner_density_geo_lng)
			)).ToImmutableArray();

			var tourplanner_shops = adapter_source.GetService<TourplannerShopAdapter>().GetBy
			(
				server_id: server_id,
				filter_func: filter =>
				{
					filter["tourplanner_shop_operation_group_id = ?"] = operation_group.id.ToString();
					filter["tourplanner_shop_tourplanner_plan_id = ?"] = plan.id.ToString();
				},
				raw: true
			);

			var tourplanner_shops_by_shop = new Dictionary<ShopIdentifier, TourplannerShopModel>();
			// When several rows share a shop id, the last one read replaces the earlier ones.
			foreach(TourplannerShopModel tsm in tourplanner_shops)
			{
				tourplanner_shops_by_shop[tsm.tourplanner_shop_shop_id] = tsm;
			}
			ImmutableDictionary<ShopIdentifier, TourplannerShopModel> tourplanner_shops2 = tourplanner_shops_by_shop.ToImmutableDictionary(e => e.Key, e => e.Value);

			// No filter is used: every user on the group's server is loaded.
			ImmutableArray<UserModel> users = adapter_source.GetService<UserAdapter>().GetBy
			(
				server_id: server_id,
				filter_func: null,
				raw: true
			).ToImmutableArray();

			// Staff users always come from the master server, whatever server the operation group
			// is on.
			ImmutableArray<StaffUserModel> staff_users = adapter_source.GetService<StaffUserAdapter>().GetBy
			(
				server_id: ALVITIA.Standard.ServerIdentifier.Master,
				filter_func: null,
				raw: true
			).ToImmutableArray();

			return new RolloutInput
			(
				shops: shops,
				tourplanner_shops: tourplanner_shops2,
				operation_shops: operation_shops,
				operations: operations,
				tourplanner_tours: ttms,
				tourplanner_startingpoints: tspms,
				tourplanner_teams: ttms2,
				users: users,
				staff_users: staff_users,
				density_points: density_points
			);
		}
	}
}
