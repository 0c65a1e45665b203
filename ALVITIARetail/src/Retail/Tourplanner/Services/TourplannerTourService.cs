/*
 * Reads tourplanner tours from the local database for active operation groups only, caching the
 * group id list and the tour list in lazily created references read through the wrapper. A group
 * is active when its current plan's dates, widened by seven days on each side, contain now, or
 * when it owns an operation running now for which IsProgress is true. ExpandUserNames uses the
 * same groups to add the final users of tours matching the given initials.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.DatabaseQueries;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

	 using System.Linq.Expressions;

namespace ALVITIA.Retail.Tourplanner.Services
{
  /// <summary>
  /// service for reading tourplanner tour from the local database
  /// </summary>
  public sealed partial class TourplannerTourService : AbstractService<TourplannerTourModel>
  {
    /// <summary>
    /// Each cache reference is created on first request; the build lambdas ignore their wrapper
    /// argument.
    /// </summary>
    private Reference<IReadOnlyList<RowIdentifier>>? _cached_active_operation_group_ids;
    private Reference<IReadOnlyList<TourplannerTourModel>>? _cached_active_tourplanner_tours;

    public IReadOnlyList<RowIdentifier> GetActiveOperationGroups()
    {
      if (_cached_active_operation_group_ids is null)
        _cached_active_operation_group_ids = Reference.Create(w_ => _buildActiveOperationGroups());

      return _cached_active_operation_group_ids.GetValue(_wrapper);
    }

    public IReadOnlyList<TourplannerTourModel> GetActiveTourplannerTours()
    {
      if (_cached_active_tourplanner_tours is null)
        _cached_active_tourplanner_tours = Reference.Create(w_ => _buildActiveTourplannerTours());

      return _cached_active_tourplanner_tours.GetValue(_wrapper);
    }

    /// <summary>
    /// The tours of the active operation groups, read once and then served from the cache.
    /// </summary>
    private IReadOnlyList<TourplannerTourModel> _buildActiveTourplannerTours()
    {
      // Building the tour list goes through the cached group ids, so it also fills that cache.
      var operation_group_ids = GetActiveOperationGroups();
      return GetBy(tour_row => operation_group_ids.Contains(tour_row.tourplanner_tour_operation_group_id));
    }

    /// <summary>
    /// Merges the operation groups of valid current plans with those of operations running now.
    /// </summary>
    private IReadOnlyList<RowIdentifier> _buildActiveOperationGroups()
    {
      var plans = Wrapper.Get<TourplannerPlanService>().GetAll(99999)
                         .Where(plan => {
                           var operation_group = plan.GetOperationGroup();

                           // Plans whose operation group is missing, or whose group points to
                           // another plan as its current one, are logged and dropped.
                           if (operation_group is null)
                           {
                             Log.Warning($"Plan {plan.id} has invalid operation_group {plan.tourplanner_plan_operation_group_id}");
                             return false;
                           }

                           if (operation_group.operation_group_tourplanner_plan_id != plan.id)
                           {
                             Log.Warning($"Plan {plan.id} is not the current/final plan of operation_group {plan.tourplanner_plan_operation_group_id}");
                             return false;
                           }

                           var now = UnixTimestamp.Now;
                           // The validity window has exclusive bounds: a group running from day 10
                           // to day 12 counts as active strictly between day 3 and day 19.
                           var time_valid_start = operation_group.operation_group_date_start - TimeSpan.FromDays(7);
                           var time_valid_end = operation_group.operation_group_date_end + TimeSpan.FromDays(7);

                           Log.RemoveLater($"Plan {plan.id} / operation_group {operation_group.id} is valid from {time_valid_start} until {time_valid_end}");
                           return now > time_valid_start && now < time_valid_end;
                         })
                         .ToImmutableArray();

      // Operations count when now lies inside their app start and end times, bounds included, and
      // IsProgress is true.
      var operations = Wrapper.Get<OperationService>()
                              .GetBy(operation => operation.operation_app_time_start <= UnixTimestamp.Now
                                               && operation.operation_app_time_end >= UnixTimestamp.Now)
                              .Where(operation => operation.IsProgress())
                              .ToImmutableArray();

      // Zero ids are dropped and duplicates removed; plan ids {5, 0} with operation ids {5, 8}
      // give {5, 8}.
      return plans.Select(plan => plan.tourplanner_plan_operation_group_id)
                  .Concat(operations.Select(operation => operation.operation_group_id))
                  .Where(operation_group_id => operation_group_id != RowIdentifier.Zero)
                  .Distinct()
                  .ToArray();
    }

    /// <summary>
    /// Returns the given names followed by the user name of each user whose id and server match a
    /// tour's final user. Only tours in active groups whose internal initial is among the names are
    /// used, and nothing is deduplicated.
    /// </summary>
    public IReadOnlyList<string> ExpandUserNames(IEnumerable<string> user_names)
    {
      var operation_group_ids = GetActiveOperationGroups();
      var user_names_array = user_names.ToArray();
      var tour_list = GetBy(tour_row => operation_group_ids.Contains(tour_row.tourplanner_tour_operation_group_id)
                                && user_names_array.Contains(tour_row.tourplanner_tour_user_name_internal_initial));

      var user_service = _wrapper.Get<UserService>();
      var new_user_names = new List<string>();
      new_user_names.AddRange(user_names_array);

      bool any_changed = false;
      foreach (var tour in tour_list)
      {
        var user_id = tour.tourplanner_tour_user_id_final;
        // Tours with no final user id (zero) add nothing.
        if (user_id != RowIdentifier.Zero)
          foreach (var tour_user in user_service.GetBy(u => u.server_id == tour.server_id && u.id == user_id))
          {
            var user_guid = tour_user.guid;
            Log.Information("Expand user names: Found potential tour user: tourplanner_tour_title = " + tour.tourplanner_tour_title + ", user_name = " + tour_user.user_name + ", user_guid = " + user_guid);

            new_user_names.Add(tour_user.user_name!);
            any_changed = true;
          }
      }

      // The flag only chooses the log message; the returned list is built the same way.
      if (any_changed)
      {
        Log.Information("Expand user names: Expanded " + user_names_array.Join(", ") + " to " + new_user_names.Join(", "));
      }
      else
      {
        Log.Information("Expand user names: Nothing to expand: " + user_names_array.Join(", "));
      }

      return new_user_names;
    }
  }
}
