/*
 * Builds an in-memory rollout for one operation group and tourplanner plan from a RolloutInput:
 * each raw model is wrapped in a rollout object that points back to this instance, and the shops,
 * operations and their links are then cross-initialized against each other. After that, links
 * without a shop and shops without links are dropped, problems are shown in a single message box,
 * and each shop's planned worktime is summed. Registered RolloutObjects receive special events
 * through SendSpecialEvent. Subclasses decide where the input comes from and how Refresh rebuilds
 * it.
 */
using ALVITIA.App;
using ALVITIA.Forms;
using ALVITIA.Standard;
using System.Collections.Immutable;
using System.Collections.Generic;
using System.Linq;
using ALVITIA.Retail.Adapters;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Services.Adapters;

namespace ALVITIA.Models
{
	/// <summary>
	/// Rollout with all the data for operation_group.
	/// </summary>
	public abstract class Rollout
	{
		public readonly Wrapper Wrapper;
		public readonly AdapterSource Source;
		public readonly RolloutDefinition Definition;
		public readonly TourplannerPlanModel Plan;
		public OperationGroupModel OperationGroup => Definition.OperationGroup;
		public readonly ALVITIA.Retail.Tourplanner.Models.PreloadData GlobalData;
		public readonly ImmutableArray<RolloutShop> Shops;
		public readonly ImmutableArray<RolloutOperationShop> OperationShops;
		public readonly ImmutableArray<RolloutOperation> Operations;
		public readonly ImmutableArray<RolloutUser> Users;
		public readonly ImmutableArray<StaffUserModel> StaffUsers;
		public readonly ImmutableArray<DensityPoint> DensityPoints;
		public readonly TourCollection Tours;
		public readonly StartingpointCollection Startingpoints;
		public readonly TeamCollection Teams;
		public TourplannerContext Context;
		public int ShopCount => this.Shops.Length;

		/// <summary>
		/// Returns a new rollout built from current data and leaves this instance as it is;
		/// RolloutFromWeb fetches everything again.
		/// </summary>
		public abstract Rollout Refresh();

		protected Rollout
		(
			RolloutDefinition definition,
			TourplannerPlanModel plan,
			ALVITIA.Retail.Tourplanner.Models.PreloadData global_data,
			RolloutInput input
		)
		{
			this.Wrapper = definition.Wrapper;
			this.Source = definition.Source;
			this.Definition = definition;
			this.Plan = plan;
			this.GlobalData = global_data;

			var shops = input.Shops;
			var tourplanner_shops = input.TourplannerShops;
			var operations = input.Operations;
			var operation_shops = input.OperationShops;
			var tourplanner_tours = input.TourplannerTours;
			var tourplanner_startingpoints = input.TourplannerStartingpoints;
			var tourplanner_teams = input.TourplannerTeams;
			var users = input.Users;
			var staff_users = input.StaffUsers;
			var density_points = input.DensityPoints;

			// Each shop is paired with its tourplanner shop; a shop with no existing entry gets a
			// new one created and saved by _findTourplannerShop, so building a rollout can write
			// to storage.
			this.Shops = shops.Select(s => new RolloutShop(s, this, _findTourplannerShop(definition, s, plan, tourplanner_shops))).ToImmutableArray();
			this.Operations = operations.Select(o => new RolloutOperation(o, this)).ToImmutableArray();
			this.OperationShops = operation_shops.Select(os => new RolloutOperationShop(os, this)).ToImmutableArray();
			this.Users = users.Select(u => new RolloutUser(u, this)).ToImmutableArray();
			this.StaffUsers = staff_users;
			this.DensityPoints = density_points;
			this.Tours = new TourCollection(this).
				With(tourplanner_tours.Select(tt => new RolloutTour(this, tt)));
			this.Startingpoints = new StartingpointCollection(this).
				With(tourplanner_startingpoints.Select(sp => new RolloutStartingpoint(this, sp)));
			this.Teams = new TeamCollection(this).
				With(tourplanner_teams.Select(tt => new RolloutTeam(this, tt)));

			// The three Initialize passes run only after every collection exists, so each object
			// can resolve references into the others. They receive the arrays before the filtering
			// below.
			foreach(var s in this.Shops)
			{
				s.Initialize(this.Shops, this.Operations, this.OperationShops);
			}
			foreach(var o in this.Operations)
			{
				o.Initialize(this.Shops, this.Operations, this.OperationShops);
			}
			foreach(var os in this.OperationShops)
			{
				os.Initialize(this.Shops, this.Operations, this.OperationShops);
			}
			var logs = new List<string>();
			// Missing operations and missing shops are collected rather than thrown, so one bad
			// link does not stop the rollout from loading.
			foreach(var os in this.OperationShops)
			{
				if(os.Operation == null)
				{
					logs.Add($"Operation {os.operation_id} not found!");
				}
				if(os.Shop == null)
				{
					logs.Add($"Shop {os.shop_id} not found!");
				}
			}
			// Only links whose shop is missing are removed; a link whose operation is missing
			// stays in the list.
			this.OperationShops =
				this.OperationShops.Where(os => os.Shop != null)
				.ToImmutableArray();
			// Checked against the shop's own OperationShops as set by Initialize, not against the
			// filtered list above.
			foreach(var s in this.Shops)
			{
				if(s.OperationShops.Length == 0)
				{
					logs.Add($"Shop {s.shop_id} has no operation_shops!");
				}
			}
			this.Shops = 
				this.Shops.Where(s => s.OperationShops.Length > 0)
				.ToImmutableArray();
			// All problems are shown together in one message box instead of one dialog per entry.
			if(logs.Count > 0)
			{
				Dialogs.OpenMessageBox(null, logs.Join("\n"));
			}
			// Runs on the filtered shops and links. Example: a shop linked to operations planned
			// at 120 and 60 gets 180; a link whose operation id matches nothing adds 0.
			foreach(var s in this.Shops)
			{
				int worktime_planned = 0;
				foreach(var os in this.OperationShops.Where(os => os.shop_id == s.shop_id))
				{
					RolloutOperation? og = this.Operations.FirstOrDefault(o => o.id == os.operation_id);

					if(og != null)
					{
						worktime_planned += og.WorktimePlanned;
					}
				}
				s.WorktimePlanned = worktime_planned;
			}
		}

		/// <summary>
		/// Looks up the tourplanner shop by shop id. When none exists, it creates one on the shop's
		/// server, ties it to this operation group, plan and shop, saves it and returns it.
		/// </summary>
		private static TourplannerShopModel _findTourplannerShop(RolloutDefinition definition, ShopModel shop, TourplannerPlanModel plan, ImmutableDictionary<ShopIdentifier, TourplannerShopModel> tourplanner_shops_given)
		{
			if(!tourplanner_shops_given.TryGetValue(shop.id, out TourplannerShopModel tsm))
			{
				tsm = definition.Source!.GetService<TourplannerShopAdapter>()!.Create(shop.server_id);
				tsm.tourplanner_shop_operation_group_id = definition.OperationGroup.id;
				tsm.tourplanner_shop_tourplanner_plan_id = plan.id;
				tsm.tourplanner_shop_shop_id = shop.id;
				tsm.Save();
			}
			return tsm;
		}

		/// <summary>
		/// Linear searches over the filtered arrays; they return null when no entry matches.
		/// </summary>
		internal RolloutShop? GetShopById(ShopIdentifier shop_id) =>
			this.Shops.FirstOrDefault(s => s.shop_id == shop_id);
		internal RolloutOperation? GetOperationById(OperationIdentifier operation_id) =>
			this.Operations.FirstOrDefault(s => s.id == operation_id);

		/// <summary>
		/// Set while events are being sent, so a SendSpecialEvent call made from inside a receiver
		/// is dropped instead of recursing.
		/// </summary>
		bool _break_loop2;
		public void SendSpecialEvent(RolloutSpecialEvent e)
		{
			if(!this._break_loop2)
			{
				this._break_loop2 = true;
				// A snapshot is iterated, so receivers can add or remove objects during dispatch
				// without breaking the loop.
				foreach(RolloutObject os in this._objects.ToImmutableArray())
				{
					os.ReceiveSpecialEvent(e);
				}
				Log.RemoveLater($"_objects: {this._objects.Count}, special event: {e}");
				this._break_loop2 = false;
			}
		}

		/// <summary>
		/// Objects register and unregister themselves here to receive special events; Remove
		/// affects only the first matching entry.
		/// </summary>
		private readonly List<RolloutObject> _objects = new List<RolloutObject>();

		public void RemoveRolloutObject(RolloutObject sender)
		{
			this._objects.Remove(sender);
		}

		public void AddRolloutObject(RolloutObject sender)
		{
			this._objects.Add(sender);
		}
	}
}
