/*
 * Handles tourplanner plan rows: it numbers plans per operation group, stamps and saves a plan,
 * and rebuilds a planner context from a stored plan. SaveAndUpload saves the plan and then each
 * dirty shop, tour and starting point of the rollout on a background task, reporting progress to a
 * dialog.
 */
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;
using ALVITIA.Retail.Tourplanner.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Retail.Tourplanner.Services.Adapters
{
  public sealed class TourplannerPlanAdapter : AdapterService<TourplannerPlanModel>
  {
    public TourplannerPlanAdapter(AdapterSource source)
        : base(source)
    {
    }

    /// <summary>
    /// Within each operation group, plans are taken in id order. Each gets a plan index per
    /// distinct title, numbered from 1 by first appearance, and a save index counting that title's
    /// occurrences so far. Example: titles A, B, A give plan/save 1/1, 2/1, 1/2.
    /// </summary>
    public void MakeIndices(IEnumerable<TourplannerPlanModel> plans)
    {
      // GroupBy keeps source order inside each group, so the id ordering carries into the
      // numbering.
      foreach (var operation_group in plans.OrderBy(p => p.id)
                                .GroupBy(p => p.tourplanner_plan_operation_group_id))
      {
        var plan_counter = 1;
        var plans_by_title = new Dictionary<string, int>();
        var plans_by_save_count_by_title = new Dictionary<string, int>();

        foreach (var rollout in operation_group)
        {
          var title = rollout.tourplanner_plan_title ?? string.Empty;

          if (plans_by_title.TryGetValue(title, out var found_plan_index))
          {
            rollout.tourplanner_plan_index_plan = found_plan_index;
            rollout.tourplanner_plan_index_save = ++plans_by_save_count_by_title[title];
          }
          else
          {
            var new_plan_index = plan_counter++;
            plans_by_title[title] = new_plan_index;
            rollout.tourplanner_plan_index_plan = new_plan_index;

            plans_by_save_count_by_title[title] = 1;
            rollout.tourplanner_plan_index_save = 1;
          }
        }
      }
    }

    /// <summary>
    /// Returns at once; exceptions on the background task are logged and shown in a message box,
    /// never reaching the caller.
    /// </summary>
    public void SaveAndUpload(IWindowContext window_context, TourplannerContext context)
    {
      Tasks.Forget(Task.Run(async () =>
      {
        context.LastSaveTime = UnixTimestamp.Now;

        Action<(double progress_min, double progress_max, double progress_value, string? status_text)> send_progress;
        // One progress unit per shop, starting point and tour, plus one; 3 shops, 2 starting
        // points and 4 tours give a maximum of 10.
        var progress_max = 1 + context.Rollout.Shops.Length + context.Rollout.Startingpoints.Count + context.Rollout.Tours.Count;
        var progress_min = 0;
        var progress_value = 0;
        var is_loaded = false;

        try
        {
          // The dialog gets a predicate that is true until finally sets is_loaded, and hands back
          // the send_progress callback used by the loops.
          ProgressDialog2.Start(window_context, "#please wait", "save_tourplan", () => is_loaded == false, out send_progress);
          await SerializeAndSaveAsync(context);

          foreach (var shop in context.Rollout.Shops)
          {
            // Only dirty models are saved, but progress advances for every item.
            var shop_model = shop.GetInternal();
            if (shop_model.IsDirty)
              await shop_model.SaveAsync();

            send_progress((progress_min: progress_min, progress_max: progress_max, progress_value: ++progress_value, null));
          }

          foreach (var tour in context.Rollout.Tours.EnumerateRaw())
          {
            var shop_model = tour.GetInternal();
            if (shop_model.IsDirty)
              await shop_model.SaveAsync();

            send_progress((progress_min: progress_min, progress_max: progress_max, progress_value: ++progress_value, null));
          }

          foreach (var startingpoint in context.Rollout.Startingpoints.EnumerateRaw())
          {
            var shop_model = startingpoint.GetInternal();
            if (shop_model.IsDirty)
              await shop_model.SaveAsync();

            send_progress((progress_min: progress_min, progress_max: progress_max, progress_value: ++progress_value, null));
          }
        }
        catch (Exception x)
        {
          Log.Fatal(x);
          Dialogs.OpenMessageBox(window_context, x);
        }
        finally
        {
          // Set whether saving succeeded or failed, so the dialog's predicate turns false in both
          // cases.
          is_loaded = true;
        }
      }));
    }

    /// <summary>
    /// Creates a plan on the definition's server and fills the fields SerializeAndSaveAsync stamps,
    /// without saving it.
    /// </summary>
    public TourplannerPlanModel NewPlan(RolloutDefinition definition)
    {
      var plan = Source.GetService<TourplannerPlanAdapter>().Create(definition.Server.ServerId);

      plan.tourplanner_plan_mode = "MANUAL";
      plan.tourplanner_plan_source = "APP";
      plan.tourplanner_plan_time_planned = UnixTimestamp.Now;
      plan.tourplanner_plan_user_id = definition.Wrapper.AuthenticationDetails.CurrentUser.user_ids[() => plan.server_id];
      plan.tourplanner_plan_app_version_timestamp = UnixTimestamp.FromUnixTimeSeconds(Platform.MSBuild.BuildUnixTimestamp.ToLong());
      plan.tourplanner_plan_operation_group_id = definition.OperationGroup.id;

      return plan;
    }

    /// <summary>
    /// Stamps the rollout's plan as a manual app plan with the current time, user and build
    /// timestamp, then saves it; context.Rollout must be non-null.
    /// </summary>
    public async Task SerializeAndSaveAsync(TourplannerContext context)
    {
      var operation_group = context.Rollout?.OperationGroup;
      var plan = context.Rollout!.Plan;

      plan.tourplanner_plan_mode = "MANUAL";
      plan.tourplanner_plan_source = "APP";
      plan.tourplanner_plan_time_planned = UnixTimestamp.Now;
      plan.tourplanner_plan_user_id = context.Rollout.Wrapper.AuthenticationDetails.CurrentUser.user_ids[() => plan.server_id];
      plan.tourplanner_plan_app_version_timestamp = UnixTimestamp.FromUnixTimeSeconds(Platform.MSBuild.BuildUnixTimestamp.ToLong());
      // A rollout without an operation group stores 0 as the group id.
      plan.tourplanner_plan_operation_group_id = operation_group?.id ?? 0;
      await plan.SaveAsync();
    }

    /// <summary>
    /// Loads the plan's operation group, throwing ArgumentNullException if it is missing, and
    /// builds a web rollout from the plan and the optional preloaded data.
    /// </summary>
    public TourplannerContext DeserializeFromPlan(TourplannerPlanModel plan, PreloadData? global_data)
    {
      var server = plan.GetServer();
      var server_id = plan.server_id;

      var operation_group_adapter = Source.GetService<OperationGroupAdapter>();

      var operation_group = operation_group_adapter.GetById(server_id, plan.tourplanner_plan_operation_group_id);

      if (operation_group is null)
        throw new ArgumentNullException(nameof(operation_group));

      var definition = new RolloutDefinition(operation_group);
      var rollout = new RolloutFromWeb(definition, plan, global_data);

      return new TourplannerContext(rollout);
    }
  }
}
