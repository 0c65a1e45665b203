/*
 * Reads the ports of a postool layout and pairs the items found at a port with the type
 * alternatives the port expects. Both diff methods work on local copies of the two input arrays
 * and remove each item once it is paired, so every later phase sees only what is still unpaired.
 * Exact matches on type id go to the resolved output. Whatever is left is then paired into the
 * unresolved output: products first by fallback similarity rules, and then, for products and
 * materials alike, by position, with null on the shorter side.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;
using ALVITIA.Retail.Ui.PostoolUiModel;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for PostoolLayoutPortModel
    /// </summary>
    public sealed class PostoolLayoutPortService : ALVITIA.Framework.AbstractService<PostoolLayoutPortModel>
    {
        // get list
        public IReadOnlyList<PostoolLayoutPortModel> GetByPostoolLayout (PostoolLayoutModel postool_layout)
        {
            // A null layout gives an empty list, and no lookup is made.
            if (postool_layout == null) { return ImmutableArray<PostoolLayoutPortModel>.Empty; }
            // The id is read into a local so the filter lambda captures only this value rather
            // than the whole layout model.
            RowIdentifier postool_layout_id = postool_layout.id;
            return this.GetBy (o => o.postool_layout_port_postool_layout_id == postool_layout_id);
        }

        /// <summary>
        /// Pairs exact type matches as resolved; similar and leftover pairings are all reported as
        /// unresolved, where either side of a pair may be null.
        /// </summary>
        public void DiffProducts (ImmutableArray<ProductModel> port_actual_products,
                                  ImmutableArray<PostoolLayoutPortTypeProductAlternatives> port_expected_products,
                                  out ImmutableArray<(PostoolLayoutPortTypeProductAlternatives,ProductModel)> port_products_resolved,
                                  out ImmutableArray<(PostoolLayoutPortTypeProductAlternatives, ProductModel)> port_products_unresolved)
        {
            // Out parameters must be assigned before use, and both results grow from empty through
            // Add, which returns a new array each time.
            port_products_resolved = ImmutableArray<(PostoolLayoutPortTypeProductAlternatives, ProductModel)>.Empty;
            port_products_unresolved = ImmutableArray<(PostoolLayoutPortTypeProductAlternatives, ProductModel)>.Empty;

            // These working copies shrink as items are paired, while the parameters keep the
            // original contents.
            ImmutableArray<ProductModel> extra_port_actual_products = port_actual_products;
            ImmutableArray<PostoolLayoutPortTypeProductAlternatives> extra_port_expected_products = port_expected_products;

            // foreach evaluates the array once, so this loop walks the starting list even though
            // the variable is reassigned by the removals below.
            foreach (var expected_product in extra_port_expected_products)
            {
                ImmutableArray<RowIdentifier> expected_type_product_ids = expected_product.GetTypeProductIds ();

                while (true)
                {
                    // Takes the first remaining actual product whose type_product_id is one of
                    // this entry's alternative ids.
                    var actual_product = extra_port_actual_products.FirstOrDefault (p => expected_type_product_ids.Contains (p.type_product_id));
                    if (actual_product == null) { break; }
                    extra_port_actual_products = extra_port_actual_products.Remove (actual_product);
                    // Repeated passes for a multiple entry find no further copy to remove, so the
                    // array stays the same.
                    extra_port_expected_products = extra_port_expected_products.Remove (expected_product);
                    port_products_resolved = port_products_resolved.Add ((expected_product,actual_product));
                    // A non-multiple entry takes at most one product; a multiple entry keeps
                    // taking matching products until none are left.
                    if (!expected_product.IsMultiple) { break; }
                }
            }

            // Five similarity tests, ordered from strictest to loosest. The first compares
            // division, both category names, family cluster, family and sub family. Each later
            // test drops the last field, down to division plus first category name, so closer
            // matches claim products before looser ones are tried.
            var dataset_in_similar_type_product_func = new Func<ListTypeProductModel, ListTypeProductModel, bool>[]
            {
                (expected,actual) => expected.type_product_division_id == actual.type_product_division_id &&
                                     expected.type_product_category_name1 == actual.type_product_category_name1 &&
                                     expected.type_product_category_name2 == actual.type_product_category_name2 &&
                                     expected.type_product_family_cluster == actual.type_product_family_cluster &&
                                     expected.type_product_family == actual.type_product_family &&
                                     expected.type_product_family_sub == actual.type_product_family_sub,
                (expected,actual) => expected.type_product_division_id == actual.type_product_division_id &&
                                     expected.type_product_category_name1 == actual.type_product_category_name1 &&
                                     expected.type_product_category_name2 == actual.type_product_category_name2 &&
                                     expected.type_product_family_cluster == actual.type_product_family_cluster &&
                                     expected.type_product_family == actual.type_product_family,
                (expected,actual) => expected.type_product_division_id == actual.type_product_division_id &&
                                     expected.type_product_category_name1 == actual.type_product_category_name1 &&
                                     expected.type_product_category_name2 == actual.type_product_category_name2 &&
                                     expected.type_product_family_cluster == actual.type_product_family_cluster,
                (expected,actual) => expected.type_product_division_id == actual.type_product_division_id &&
                                     expected.type_product_category_name1 == actual.type_product_category_name1 &&
                                     expected.type_product_category_name2 == actual.type_product_category_name2,
                (expected,actual) => expected.type_product_division_id == actual.type_product_division_id &&
                                     expected.type_product_category_name1 == actual.type_product_category_name1,
            };
            // Each test is applied over all remaining expected entries before the next, looser
            // test runs.
            foreach (var is_similar_enough_func in dataset_in_similar_type_product_func)
            {
                // Re-evaluated on each test, so entries paired by a stricter test are no longer
                // offered.
                foreach (var expected_product in extra_port_expected_products)
                {
                    // Materialised once per entry because it is checked against every remaining
                    // actual product.
                    ListTypeProductModel[] expected_type_products = expected_product.GetTypeProducts().ToArray ();
                    foreach (var actual_product in extra_port_actual_products)
                    {
                        ListTypeProductModel actual_type_product = actual_product.GetListTypeProduct ();
                        // A product counts as similar if any one of the entry's alternative type
                        // products passes the current test.
                        if (expected_type_products.Any (etp => is_similar_enough_func (etp, actual_type_product)))
                        {
                            extra_port_actual_products = extra_port_actual_products.Remove (actual_product);
                            extra_port_expected_products = extra_port_expected_products.Remove (expected_product);
                            // Similar but not exact pairs are kept apart from the resolved ones
                            // and reported as unresolved.
                            port_products_unresolved = port_products_unresolved.Add ((expected_product, actual_product));
                            // A multiple entry may keep absorbing further similar products from
                            // the same inner loop.
                            if (!expected_product.IsMultiple) { break; }
                        }
                    }
                }
            }

            // Leftovers are paired by index until both lists are exhausted. For example, 2
            // expected and 3 actual give (e0,a0), (e1,a1), (null,a2).
            for (int i=0; i<extra_port_actual_products.Length || i<extra_port_expected_products.Length ; i++)
            {
                port_products_unresolved = port_products_unresolved.Add ((
                    i < extra_port_expected_products.Length ? extra_port_expected_products[i] : null,
                    i < extra_port_actual_products.Length ? extra_port_actual_products[i] : null));
            }
        }

        /// <summary>
        /// Same exact-match and leftover phases as DiffProducts, but with no similarity fallback,
        /// so any non-exact pairing is positional.
        /// </summary>
        public void DiffMaterials (ImmutableArray<MaterialModel> port_actual_materials,
                                   ImmutableArray<PostoolLayoutPortTypeMaterialAlternatives> port_expected_materials,
                                   out ImmutableArray<(PostoolLayoutPortTypeMaterialAlternatives, MaterialModel)> port_materials_resolved,
                                   out ImmutableArray<(PostoolLayoutPortTypeMaterialAlternatives, MaterialModel)> port_materials_unresolved)
        {
            port_materials_resolved = ImmutableArray<(PostoolLayoutPortTypeMaterialAlternatives, MaterialModel)>.Empty;
            port_materials_unresolved = ImmutableArray<(PostoolLayoutPortTypeMaterialAlternatives, MaterialModel)>.Empty;

            ImmutableArray<MaterialModel> extra_port_actual_materials = port_actual_materials;
            ImmutableArray<PostoolLayoutPortTypeMaterialAlternatives> extra_port_expected_materials = port_expected_materials;

            foreach (var expected_material in extra_port_expected_materials)
            {
                ImmutableArray<RowIdentifier> expected_type_material_ids = expected_material.GetTypeMaterialIds ();

                while (true)
                {
                    // Materials match on material_type_material_id against the entry's alternative
                    // material type ids.
                    var actual_material = extra_port_actual_materials.FirstOrDefault (p => expected_type_material_ids.Contains (p.material_type_material_id));
                    if (actual_material == null) { break; }
                    extra_port_actual_materials = extra_port_actual_materials.Remove (actual_material);
                    extra_port_expected_materials = extra_port_expected_materials.Remove (expected_material);
                    port_materials_resolved = port_materials_resolved.Add ((expected_material, actual_material));
                    // As with products, only a multiple entry may claim more than one material.
                    if (!expected_material.IsMultiple) { break; }
                }
            }

            // With 1 expected and no actual left, this yields the single pair (e0, null).
            for (int i = 0; i < extra_port_actual_materials.Length || i < extra_port_expected_materials.Length; i++)
            {
                port_materials_unresolved = port_materials_unresolved.Add ((
                    i < extra_port_expected_materials.Length ? extra_port_expected_materials[i] : null,
                    i < extra_port_actual_materials.Length ? extra_port_actual_materials[i] : null));
            }
        }
    }
}
