/*
 * Works out which POS tool layouts apply to a POS tool or to a POS tool type. One private lookup
 * fetches the in-app layouts of a type that are tied to no sis and no single postool, optionally
 * keeps one layout group, and passes the result through the guideline filter service. The public
 * methods build on that lookup. GetUnfilteredLayouts narrows by guideline status and sorts by
 * guideline start. GetFilteredLayouts also matches the postool's type layout, and
 * GetMostRecentLayout takes the first of those. GetCurrentLayout prefers the postool's directly
 * referenced layout, and GetCurrentOrFakeLayout builds a new model when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.MoreLinq;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    public sealed partial class PostoolLayoutService
    : AbstractService<PostoolLayoutModel>
    {
        /// <summary>
        /// Returns the layouts a postool of this type could have, with the type given directly. A
        /// null type yields an empty array before any query runs. A null or empty group applies no
        /// group filter at all, which is what the "(any)" text in the log reports.
        /// </summary>
        private IEnumerable<PostoolLayoutModel> _getExistingLayouts(ListTypePostoolModel type_postool, string postool_layout_group, PostoolLayoutDiagnostics debug = null)
        {
            if (type_postool == null)
                return ImmutableArray<PostoolLayoutModel>.Empty;

            // Only layouts with in_app set to 1 and the matching type id are kept. Both
            // postool_layout_sis_id and postool_layout_postool_id must be null, so layouts bound
            // to a specific sis or postool are left out of this regular lookup.
            var postool_layouts_regular = GetBy(postool_layout =>
                postool_layout.in_app == 1 &&
                postool_layout.type_postool_id == type_postool.id &&
                postool_layout.postool_layout_sis_id.IsNull() &&
                postool_layout.postool_layout_postool_id.IsNull()
                );

            if (!string.IsNullOrEmpty(postool_layout_group))
            {
                // The group match is an exact string comparison against postool_layout_group.
                postool_layouts_regular = postool_layouts_regular.Where( postool_layout =>
                    postool_layout.postool_layout_group == postool_layout_group
                    ).ToArray();
            }

            // apply our app-side guideline filtering
            postool_layouts_regular = _wrapper.Get<PostoolGuideline2typePostoolLayoutService>().Filter(postool_layouts_regular).ToArray();

            // The log line is written on every call, whether or not a diagnostics object was
            // passed.
            Log.Information($"PostoolLayout: get existing unfiltered layouts that postool with type {type_postool.id} could possibly have (by regular type_postool lookup: postool_layout_group = {postool_layout_group?.NullIfEmpty() ?? "(any)"}): {postool_layouts_regular.Select(o => o.GetShortDebugName()).Join(", ")}");
            if (debug != null)
            {
                // Diagnostic lines are handed over as lambdas, not as finished strings.
                debug.Add(() => $"PostoolLayout: get existing unfiltered layouts that postool with type {type_postool.id} could possibly have (by regular type_postool lookup: postool_layout_group = {postool_layout_group?.NullIfEmpty() ?? "(any)"})");
                debug.Add(() => $"");
                debug.Add(() => $"count = {postool_layouts_regular.Count}");
                debug.Add(() => $"");
                // Each lambda captures its own loop variable, as C# gives every foreach iteration
                // a fresh variable, so each entry names its own layout.
                foreach (var pl in postool_layouts_regular)
                    debug.Add(() => " - " + pl.GetShortDebugName());
                debug.Add(() => $"");
            }

            return postool_layouts_regular;
        }

        /// <summary>
        /// The layouts a POS tool could have: those of its type, in any layout group.
        /// </summary>
        private IEnumerable<PostoolLayoutModel> _getExistingLayouts(PostoolModel postool, PostoolLayoutDiagnostics debug = null)
        {
            // A null postool reaches the overload above as a null type, through the
            // null-conditional call, and so yields an empty result. Passing null as the group
            // means layouts from every group are included.
            return _getExistingLayouts(postool?.GetListTypePostool(), null, debug);
        }

        /// <summary>
        /// Maps each possible layout of the postool's type to its type layout and drops layouts
        /// without one. It then removes duplicates by unique_key, keeping the first occurrence. For
        /// example, three layouts of which two point to the same type layout give two results.
        /// </summary>
        public IEnumerable<ListTypePostoolLayoutModel> GetExistingTypeLayouts(PostoolModel postool, PostoolLayoutDiagnostics debug = null)
        {
            if (postool == null)
                return ImmutableArray<ListTypePostoolLayoutModel>.Empty;

            return
            _getExistingLayouts(postool, debug)
            .Select(pl => pl.GetListTypePostoolLayout())
            .Where(tpl => tpl != null)
            .DistinctBy(tpl => tpl.unique_key);
        }

        /// <summary>
        /// Same mapping and de-duplication as the postool overload, but starting from a type and an
        /// optional layout group.
        /// </summary>
        public IEnumerable<ListTypePostoolLayoutModel> GetExistingTypeLayouts(ListTypePostoolModel type_postool, string postool_layout_group = null, PostoolLayoutDiagnostics debug = null)
        {
            if (type_postool == null)
                return ImmutableArray<ListTypePostoolLayoutModel>.Empty;

            return
            _getExistingLayouts(type_postool, postool_layout_group, debug)
            .Select(pl => pl.GetListTypePostoolLayout())
            .Where(tpl => tpl != null)
            .DistinctBy(tpl => tpl.unique_key);
        }

        /// <summary>
        /// Returns every layout the postool's type allows, restricted to guidelines with the
        /// requested statuses, newest guideline first. The type layout stored on the postool is not
        /// checked here.
        /// </summary>
        public IEnumerable<PostoolLayoutModel> GetUnfilteredLayouts(PostoolModel postool, PostoolGuidelineStatus statuses, PostoolLayoutDiagnostics debug = null)
        {
            if (postool == null)
                return ImmutableArray<PostoolLayoutModel>.Empty;

            // The cached guideline data is fetched once up front and used only as the sort key
            // lookup at the end.
            var all_postool_guidelines_cached = _wrapper.Get<PostoolGuidelineService>().CachedDataUnfiltered;
            IEnumerable<PostoolLayoutModel> ret = _getExistingLayouts(postool, debug);

            // apply our app-side guideline filtering
            if (statuses != PostoolGuidelineStatus.None)
            {
                // Guideline ids are matched as (server_id, guideline id) pairs, so a guideline id
                // only counts when it comes from the same server as the layout. A status of None
                // skips this filter entirely, so it keeps all layouts rather than none.
                var selected_postool_guideline_ids = _wrapper.Get<PostoolGuidelineService>().GetGuidelineIdsByStatus(statuses);
                // The chain stays lazy, so the log line, the count and the listing in the
                // diagnostics, and the final sort each enumerate it again.
                ret = ret.Where(pl => selected_postool_guideline_ids.Contains((pl.server_id, pl.postool_guideline_id)));
            }

            // The logged order is the lookup order, before the date sort is applied.
            Log.Information($"PostoolLayout: get existing unfiltered layouts that postool {postool.id} with type {postool.type_postool_id} could possibly have, as long as they are from guidelines that match status {statuses.ToDebugString()}: {ret.Select(o => o.GetShortDebugName()).Join(", ")}");
            if (debug != null)
            {
                debug.Add(() => $"PostoolLayout: get existing unfiltered layouts that postool {postool.id} with type {postool.type_postool_id} could possibly have, as long as they are from guidelines that match status {statuses.ToDebugString()}");
                debug.Add(() => $"");
                debug.Add(() => $"count = {ret.Count()}");
                debug.Add(() => $"");
                foreach (var pl in ret)
                    debug.Add(() => " - " + pl.GetShortDebugName());
                debug.Add(() => $"");
            }

            // important for safety: order the ret values!
            return ret.OrderByDescending(pl => all_postool_guidelines_cached.GetById(pl.server_id, pl.postool_guideline_id)?.postool_guideline_date_start);
        }

        /// <summary>
        /// Narrows the unfiltered result to layouts whose type layout equals the postool's
        /// type_postool_layout_id. The Where keeps the descending start-date order from
        /// GetUnfilteredLayouts.
        /// </summary>
        public IEnumerable<PostoolLayoutModel> GetFilteredLayouts(PostoolModel postool, PostoolGuidelineStatus statuses, PostoolLayoutDiagnostics debug = null)
        {
            if (postool == null)
                return ImmutableArray<PostoolLayoutModel>.Empty;

            IEnumerable<PostoolLayoutModel> ret = GetUnfilteredLayouts(postool, statuses, debug);
            // A postool with type_postool_layout_id 0 only matches layouts whose type layout id is
            // also 0.
            ret = ret.Where(pl => pl.postool_layout_type_postool_layout_id == postool.type_postool_layout_id);

            Log.Information($"PostoolLayout: get existing filtered layouts that postool {postool.id} with type {postool.type_postool_id} could have, as long as they are from guidelines that match status {statuses.ToDebugString()} and if they match the type_postool_layout {postool?.type_postool_layout_id}: {ret.Select(o => o.GetShortDebugName()).Join(", ")}");
            if (debug != null)
            {
                debug.Add(() => $"PostoolLayout: get existing filtered layouts that postool {postool.id} with type {postool.type_postool_id} could have, as long as they are from guidelines that match status {statuses.ToDebugString()} and if they match the type_postool_layout {postool?.type_postool_layout_id}");
                debug.Add(() => $"");
                debug.Add(() => $"count = {ret.Count()}");
                debug.Add(() => $"");
                foreach (var pl in ret)
                    debug.Add(() => " - " + pl.GetShortDebugName());
                debug.Add(() => $"");
            }

            return ret;
        }

        /// <summary>
        /// Because the filtered layouts arrive sorted by guideline start descending, the first one
        /// belongs to the latest-starting guideline. It returns null when no layout matches.
        /// </summary>
        public PostoolLayoutModel GetMostRecentLayout(PostoolModel postool, PostoolGuidelineStatus statuses, PostoolLayoutDiagnostics debug = null)
        {
            if (postool == null)
                return null;

            var ret = GetFilteredLayouts(postool, statuses, debug)
            .FirstOrDefault();

            return ret;
        }

        /// <summary>
        /// Finds the layout the postool is assigned to now. A direct reference wins. Otherwise a
        /// layout must match both the stored guideline and the stored type layout.
        /// </summary>
        public PostoolLayoutModel GetCurrentLayout(PostoolModel postool, PostoolLayoutDiagnostics debug = null)
        {
            if (postool == null)
                return null;

            debug?.Add(() => $"Looking for current layout of postool {postool.id}.");

            // Note:
            // A postool has three columns that associate the postool with a layout:
            // - type_postool_layout
            // - postool_guideline
            // - postool_layout (optional)

            // -> OK
            debug?.Add(() => $"The postool directly references a postool_layout '{postool.postool_postool_layout_id}' (field '{nameof(PostoolModel.postool_postool_layout_id)}').");
            // A directly referenced layout is returned as is, without checking its guideline
            // status, type layout or in_app flag.
            var postool_layout_directly_referenced = postool.GetPostoolLayout();
            if (postool_layout_directly_referenced != null)
            {
                debug?.Add(() => "The directly referenced layout was found.");
                debug?.Add(() => $"=> currently assigned layout: {postool_layout_directly_referenced}");
                return postool_layout_directly_referenced;
            }

            // -> CONTINUE
            debug?.Add(() => "The directly referenced layout was not found. Continue looking for possible layouts.");
            // Materialised once so that Length can be read and the filter below does not run the
            // lookup again.
            var possible_layouts =
            _getExistingLayouts(postool, debug)
            .ToImmutableArray();

            debug?.Add(() => $"There were {possible_layouts.Length} possible layouts. The postool could have any of those layout, if the values for guideline ('{postool.postool_postool_guideline_id}') and the type_layout ('{postool.type_postool_layout_id}') that are currently stored in the postool were to be changed. Currently, we want to find the current layout, so filter for those...");

            // Unlike GetFilteredLayouts, no guideline status filter and no date ordering are
            // applied here, and the guideline id is compared without the server id.
            var possible_layouts_for_current_type_layout_and_guideline =
            possible_layouts
            .Where(pl => pl.postool_layout_type_postool_layout_id == postool.type_postool_layout_id)
            .Where(pl => pl.postool_guideline_id == postool.postool_postool_guideline_id)
            .ToImmutableArray();

            PostoolLayoutModel ret = null;
            // With no match the method returns null.
            if (possible_layouts_for_current_type_layout_and_guideline.Length == 0)
            {
                debug?.Add(() => "There was no layout found that could possibly be the current layout of the postool, after filtering for the current guideline and type_layout.");
            }
            else if (possible_layouts_for_current_type_layout_and_guideline.Length == 1)
            {
                debug?.Add(() => "There was exactly one layout found that is probably the current layout of the postool, after filtering for the current guideline and type_layout.");
                ret = possible_layouts_for_current_type_layout_and_guideline.First();
            }
            else
            {
                // With several matches the first in lookup order is chosen, not the one with the
                // latest guideline start.
                debug?.Add(() => "There were more than one layouts found that could probably the current layout of the postool, after filtering for the current guideline and type_layout.");
                debug?.Add(() => "Those are:");
                // The indent brackets the listed candidates in the diagnostics output and is
                // removed again after the loop.
                debug?.AddIndent();
                foreach (var p in possible_layouts_for_current_type_layout_and_guideline)
                    debug?.Add(() => $"- {p}");
                debug?.RemoveIndent();
                debug?.Add(() => "Choose the first one as the most probable current layout.");
                ret = possible_layouts_for_current_type_layout_and_guideline.First();
            }

            debug?.Add(() => $"=> currently assigned layout: {ret}");
            return ret;
        }

        /// <summary>
        /// Always gives callers a model when the postool has a type layout, even if no stored
        /// layout matches.
        /// </summary>
        public PostoolLayoutModel GetCurrentOrFakeLayout(PostoolModel postool, PostoolLayoutDiagnostics debug = null)
        {
            if (postool == null)
                return null;

            // A postool whose type_postool_layout_id is 0 returns null without any lookup, so no
            // fake layout is created for it.
            if (postool.type_postool_layout_id == 0)
                return null;

            var ret = GetCurrentLayout(postool, debug);
            if (ret == null)
            {
                debug?.Add(() => $"Create a fake postool_layout, so that we have a regular model object for the UI.");
                // The fake layout is created for the postool's server and copies the postool's
                // type layout, guideline and type ids. This makes it match the same criteria
                // GetCurrentLayout filters on, while all its other fields keep their defaults.
                ret = new PostoolLayoutModel(TableInstance.Create(_wrapper, postool.server_id))
                {
                    postool_layout_type_postool_layout_id = postool.type_postool_layout_id,
                    postool_guideline_id = postool.postool_postool_guideline_id,
                    type_postool_id = postool.type_postool_id,
                };
                debug?.Add(() => $"=> currently assigned (fake) layout: {ret}");
            }

            return ret;
        }
    }
}
