/*
 * Immutable holder for the raw models that RolloutFromWeb's fetch collects and the Rollout
 * constructor consumes, which separates loading the data from building the rollout graph.
 */
using System.Collections.Immutable;
using ALVITIA.Retail.Tourplanner.Algorithm;

namespace ALVITIA.Models
{
	public sealed class RolloutInput
	{
		public readonly ImmutableArray<ShopModel> Shops;
		/// <summary>
		/// Keyed by shop id. A shop with no entry here gets a new tourplanner shop created and
		/// saved while the rollout is built.
		/// </summary>
		public readonly ImmutableDictionary<ShopIdentifier, TourplannerShopModel> TourplannerShops;
		public readonly ImmutableArray<OperationShopModel> OperationShops;
		public readonly ImmutableArray<OperationModel> Operations;
		public readonly ImmutableArray<TourplannerTourModel> TourplannerTours;
		public readonly ImmutableArray<TourplannerStartingpointModel> TourplannerStartingpoints;
		public readonly ImmutableArray<TourplannerTeamModel> TourplannerTeams;
		public readonly ImmutableArray<UserModel> Users;
		public readonly ImmutableArray<StaffUserModel> StaffUsers;
		/// <summary>
		/// Density points are already converted and scaled; the other fields hold the models as
		/// fetched.
		/// </summary>
		public readonly ImmutableArray<DensityPoint> DensityPoints;

		public RolloutInput
		(
			ImmutableArray<ShopModel> shops,
			ImmutableDictionary<ShopIdentifier, TourplannerShopModel> tourplanner_shops,
			ImmutableArray<OperationShopModel> operation_shops,
			ImmutableArray<OperationModel> operations,
			ImmutableArray<TourplannerTourModel> tourplanner_tours,
			ImmutableArray<TourplannerStartingpointModel> tourplanner_startingpoints,
			ImmutableArray<TourplannerTeamModel> tourplanner_teams,
			ImmutableArray<UserModel> users,
			ImmutableArray<StaffUserModel> staff_users,
			ImmutableArray<DensityPoint> density_points
		)
		{
			Shops = shops;
			TourplannerShops = tourplanner_shops;
			OperationShops = operation_shops;
			Operations = operations;
			TourplannerTours = tourplanner_tours;
			TourplannerStartingpoints = tourplanner_startingpoints;
			TourplannerTeams = tourplanner_teams;
			Users = users;
			StaffUsers = staff_users;
			DensityPoints = density_points;
		}
	}
}
