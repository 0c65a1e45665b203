/*
 * Selects postool guidelines from unfiltered cached data, either by comparing their start and end
 * dates with the current time or by their Status flags. Each selection is also available as a set
 * of (server id, guideline id) pairs. Each of the four results has its own
 * ConcurrentCacheReference, keyed by the current date and the flag value as an integer, so a
 * stored result can serve later calls that day with the same flags. The id set methods build on
 * the list methods, so a list result is computed or fetched before its id set.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    public sealed class PostoolGuidelineService : AbstractService<PostoolGuidelineModel>
    {
        private readonly ConcurrentCacheReference<string, IReadOnlyList<PostoolGuidelineModel>> _time_based_guidelines = ConcurrentCacheReference.Create<string, IReadOnlyList<PostoolGuidelineModel>>();
        private readonly ConcurrentCacheReference<string, IReadOnlyList<PostoolGuidelineModel>> _status_based_guidelines = ConcurrentCacheReference.Create<string, IReadOnlyList<PostoolGuidelineModel>>();

        public IReadOnlyList<PostoolGuidelineModel> GetGuidelinesByTime(PostoolGuidelineStatus statuses_flags)
        {
            var now = UnixTimestamp.Now;
            // Only the date part of now goes into the key. So a list built at the first call of a
            // day, using that call's now, can answer later calls that day with the same flags.
            var cache_key = $"{now.Date}_{(int)statuses_flags}";

            return _time_based_guidelines.Get(_wrapper, cache_key, () =>
            {
                IReadOnlyList<PostoolGuidelineModel> all_data = _wrapper.Get<PostoolGuidelineService>().CachedDataUnfiltered.GetAll();

                IEnumerable<PostoolGuidelineModel> guidelines = ImmutableArray<PostoolGuidelineModel>.Empty;

                // The three flag tests add their matches together, and the date bounds are
                // inclusive. A guideline that starts exactly at now matches both PLANNED and
                // CURRENT, and Concat keeps both copies.
                if (statuses_flags.HasFlag(PostoolGuidelineStatus.PLANNED))
                    guidelines = guidelines.Concat(all_data.Where(postool_guideline => postool_guideline.postool_guideline_date_start >= now && postool_guideline.postool_guideline_date_end >= now));

                if (statuses_flags.HasFlag(PostoolGuidelineStatus.CURRENT))
                    guidelines = guidelines.Concat(all_data.Where(postool_guideline => postool_guideline.postool_guideline_date_start <= now && postool_guideline.postool_guideline_date_end >= now));

                if (statuses_flags.HasFlag(PostoolGuidelineStatus.HISTORY))
                    guidelines = guidelines.Concat(all_data.Where(postool_guideline => postool_guideline.postool_guideline_date_start <= now && postool_guideline.postool_guideline_date_end <= now));

                return guidelines.ToImmutableArray();
            });
        }

        public IReadOnlyList<PostoolGuidelineModel> GetGuidelinesByStatus(PostoolGuidelineStatus statuses_flags)
        {
            var now = UnixTimestamp.Now;
            var cache_key = $"{now.Date}_{(int)statuses_flags}";

            return _status_based_guidelines.Get(_wrapper, cache_key, () =>
            {
                // A guideline is kept if its Status shares at least one flag with the request. For
                // example, asking for CURRENT combined with HISTORY returns guidelines in either
                // state.
                return _wrapper.Get<PostoolGuidelineService>().CachedDataUnfiltered.GetAll().Where(postool_guideline => (postool_guideline.Status & statuses_flags) != 0).ToImmutableArray();
            });
        }
        private readonly ConcurrentCacheReference<string, ISet<(ServerIdentifier server_id, RowIdentifier postool_guideline_id)>> _time_based_guideline_ids = ConcurrentCacheReference.Create<string, ISet<(ServerIdentifier server_id, RowIdentifier postool_guideline_id)>>();
        private readonly ConcurrentCacheReference<string, ISet<(ServerIdentifier server_id, RowIdentifier postool_guideline_id)>> _status_based_guideline_ids = ConcurrentCacheReference.Create<string, ISet<(ServerIdentifier server_id, RowIdentifier postool_guideline_id)>>();

        public ISet<(ServerIdentifier server_id, RowIdentifier postool_guideline_id)> GetGuidelineIdsByTime(PostoolGuidelineStatus statuses_flags)
        {
            var now = UnixTimestamp.Now;
            var cache_key = $"{now.Date}_{(int)statuses_flags}";

            // Turning the list into an immutable hash set collapses repeats from the time-based
            // list into single (server id, id) pairs.
            return _time_based_guideline_ids.Get(_wrapper, cache_key, ()
                => GetGuidelinesByTime(statuses_flags).Select(o => (o.server_id, o.id)).ToImmutableHashSet());
        }

        public ISet<(ServerIdentifier server_id, RowIdentifier postool_guideline_id)> GetGuidelineIdsByStatus(PostoolGuidelineStatus statuses_flags)
        {
            var now = UnixTimestamp.Now;
            var cache_key = $"{now.Date}_{(int)statuses_flags}";

            return _status_based_guideline_ids.Get(_wrapper, cache_key, ()
                => GetGuidelinesByStatus(statuses_flags).Select(o => (o.server_id, o.id)).ToImmutableHashSet());
        }
    }
}
