/*
 * Keeps postool layouts whose server, guideline and layout type match an active
 * guideline-to-layout-type link. The links are read from unfiltered cached data into a hash set of
 * triples held in a Reference, and Filter looks up each layout's triple in that set.
 */
using System.Collections.Generic;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    public sealed class PostoolGuideline2typePostoolLayoutService : AbstractService<PostoolGuideline2typePostoolLayoutModel>
    {
        /// <summary>
        /// The Reference gets the set by calling _getMatching on the instance the wrapper resolves.
        /// </summary>
        public ISet<(ServerIdentifier server_id, RowIdentifier postool_guideline_id, RowIdentifier type_postool_layout_id)> GetAsTupleSet() => _matching.GetValue(_wrapper);

        private readonly Reference<ISet<(ServerIdentifier server_id, RowIdentifier postool_guideline_id, RowIdentifier type_postool_layout_id)>> _matching = Reference.Create(w => w.Get<PostoolGuideline2typePostoolLayoutService>()._getMatching());

        /// <summary>
        /// Any nonzero is_active counts as active. Inactive links are left out, so Filter drops
        /// layouts that are tied only to them.
        /// </summary>
        private ISet<(ServerIdentifier server_id, RowIdentifier postool_guideline_id, RowIdentifier type_postool_layout_id)> _getMatching()
            => CachedDataUnfiltered.GetAll().Where(o => o.postool_guideline2type_postool_layout_is_active != 0).Select(o => (o.server_id, o.postool_guideline_id, o.type_postool_layout_id)).ToHashSet();

        public IEnumerable<PostoolLayoutModel> Filter(IEnumerable<PostoolLayoutModel> value)
        {
            var postool_guideline2type_postool_layouts = _wrapper
                .Get<PostoolGuideline2typePostoolLayoutService>()
                .GetAsTupleSet();

            return value.Where(pl => postool_guideline2type_postool_layouts.Contains((pl.server_id, pl.postool_guideline_id, pl.postool_layout_type_postool_layout_id)));
        }
    }
}
