/*
 * Lists only bundled postools on a page built by PostoolBaseListPage under the "#postools sises"
 * key. Its _filterPostools override uses the same PostoolService grouping as PostoolListPage but
 * keeps just the byod_products and shoes_for_postools_products groups, each as a product with its
 * package products.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Theming;
using Xamarin.Forms;

namespace ALVITIA.Retail {
    [DefaultPagePermissions("postool-appuser")]
    public class PostoolSisListPage : PostoolBaseListPage {

        public PostoolSisListPage(IWindowContext window_context,
                                  ShopModel shop) : base(window_context, "#postools sises",
                                                         shop) { }

        public PostoolSisListPage(IWindowContext window_context,
                                  ShopModel shop,
                                  ImmutableArray<PostoolModel> postools) : base(window_context, "#postools sises",
                                                                                shop, postools) { }


        protected override IReadOnlyList<(PostoolModel product, IReadOnlyList<PostoolModel> package_products)> _filterPostools(IEnumerable<PostoolModel> postools) {
            // The call also fills single_postools and multiple_packages, but they are dropped
            // here, so a postool outside both bundle groups never appears on this page.
            _wrapper.Get<PostoolService>().GroupPostools(postools,
                                                         out var byod_products,
                                                         out var shoes_for_postools_products,
                                                         out var multiple_packages,
                                                         out var single_postools);

            // byod_products groups come before shoes_for_postools_products groups, and if both are
            // empty the result is an empty array.
            return byod_products.Concat(shoes_for_postools_products)
                                .Select(p => (p.Key, p.Value))
                                .ToArray();
        }
    }
}
