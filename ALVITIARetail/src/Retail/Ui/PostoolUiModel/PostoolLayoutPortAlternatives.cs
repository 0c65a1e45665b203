/*
 * Defines two sealed alternative lists for a postool layout port, one over type product ids and
 * one over type material ids. Both build on PostoolLayoutPortBaseAlternatives, which receives the
 * wrapper, port, ids and the optional and multiple flags. Each class exposes its raw ids and a
 * lazy sequence of records. That sequence looks up each id through the matching list service on
 * the port's server and skips ids that are not found.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Retail.Ui.PostoolUiModel
{
    public sealed class PostoolLayoutPortTypeProductAlternatives : PostoolLayoutPortBaseAlternatives
    {
        public PostoolLayoutPortTypeProductAlternatives(Wrapper wrapper, PostoolLayoutPortModel postool_layout_port, IEnumerable<RowIdentifier> type_product_ids, bool is_optional, bool is_multiple)
            : base(wrapper, postool_layout_port, type_product_ids, is_optional, is_multiple)
        { }

        public ImmutableArray<RowIdentifier> GetTypeProductIds()
        {
            return this._ids;
        }

        public IEnumerable<ListTypeProductModel> GetTypeProducts()
        {
            var wrapper = this._wrapper;
            var server_id = this._postool_layout_port.server_id;
            // The iterator is lazy: lookups run only while it is enumerated, run again on each new
            // enumeration, and keep the order of the ids.
            foreach (var id in this._ids)
            {
                var type_product = wrapper.Get<ListTypeProductService>().GetById(server_id, id);
                if (type_product != null)
                {
                    // Ids with no record on this server are skipped, so the sequence can be
                    // shorter than the id list.
                    yield return type_product;
                }
            }
        }

        public override string ToString()
        {
            // The ids are joined with commas using each id's ToString, inside brackets after the
            // class name.
            return $"[{nameof(PostoolLayoutPortTypeProductAlternatives)}: ids={string.Join(",", this._ids)}]";
        }
    }

    public sealed class PostoolLayoutPortTypeMaterialAlternatives : PostoolLayoutPortBaseAlternatives
    {
        public PostoolLayoutPortTypeMaterialAlternatives(Wrapper wrapper, PostoolLayoutPortModel postool_layout_port, IEnumerable<RowIdentifier> type_material_ids, bool is_optional, bool is_multiple)
            : base(wrapper, postool_layout_port, type_material_ids, is_optional, is_multiple)
        { }

        public ImmutableArray<RowIdentifier> GetTypeMaterialIds()
        {
            return this._ids;
        }

        /// <summary>
        /// Works like GetTypeProducts, but looks up each id with ListTypeMaterialService and skips
        /// the ones not found.
        /// </summary>
        public IEnumerable<ListTypeMaterialModel> GetTypeMaterials()
        {
            var wrapper = this._wrapper;
            var server_id = this._postool_layout_port.server_id;
            foreach (var id in this._ids)
            {
                var type_material = wrapper.Get<ListTypeMaterialService>().GetById(server_id, id);
                if (type_material != null)
                {
                    yield return type_material;
                }
            }
        }

        public override string ToString()
        {
            return $"[{nameof(PostoolLayoutPortTypeMaterialAlternatives)}: ids={string.Join(",", this._ids)}]";
        }
    }
}
