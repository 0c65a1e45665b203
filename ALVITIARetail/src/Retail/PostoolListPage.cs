/*
 * Lists a shop's postools on a page built by PostoolBaseListPage under the "#postools" key,
 * choosing its rows in the _filterPostools override. That override has PostoolService split the
 * postools into four groups and turns them into rows of a product plus its package products, with
 * a user setting deciding whether bundle groups appear.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Theming;
using Xamarin.Forms;

namespace ALVITIA.Retail {
    [DefaultPagePermissions("postool-appuser")]
    public class PostoolListPage : PostoolBaseListPage {

        /// <summary>
        /// The two constructors differ only in whether a prepared postool array is passed to the
        /// base page along with the shop.
        /// </summary>
        public PostoolListPage(IWindowContext window_context,
                               ShopModel shop) : base(window_context, "#postools",
                                                      shop) { }

        public PostoolListPage(IWindowContext window_context,
                               ShopModel shop,
                               ImmutableArray<PostoolModel> postools) : base(window_context, "#postools",
                                                                             shop, postools) { }


        protected override IReadOnlyList<(PostoolModel product, IReadOnlyList<PostoolModel> package_products)> _filterPostools(IEnumerable<PostoolModel> postools) {
            // If missing, the setting is created in the user's settings file with a false default;
            // it counts as on only when the stored value equals 1.
            var always_split_packages = _wrapper.Settings().GetOrEnsureExists(PostoolListPageUseMultiple, () => false, new SettingsStorageParameters() {
                Priority = SettingsPriority.ApplicationDefault,
                Storage = SettingsStorage.UserFile
            }) == 1;
            // Each out variable receives one group; below, the multiple_packages group is used
            // only through its keys, and the two bundle groups are read as key/value pairs.
            _wrapper.Get<PostoolService>().GroupPostools(postools,
                                                         out var byod_products,
                                                         out var shoes_for_postools_products,
                                                         out var multiple_packages,
                                                         out var single_postools);
            // With the setting on, the byod_products and shoes_for_postools_products groups are
            // left out, and every row gets an empty package list.
            if(always_split_packages) {
                return single_postools.Concat(multiple_packages.Keys)
                                      .Select(product => (product, Array.Empty<PostoolModel>() as IReadOnlyList<PostoolModel>))
                                      .ToArray();
            }


            // Default order is single postools, then multiple-package keys, then byod_products
            // groups and finally shoes_for_postools_products groups.
            return single_postools.Concat(multiple_packages.Keys)
                                  .Select((product) => (product, Array.Empty<PostoolModel>() as IReadOnlyList<PostoolModel>))
                                  .Concat(byod_products.Concat(shoes_for_postools_products)
                                                       .Select((p) => (p.Key, p.Value)))
                                  .ToArray();

        }

    }
}
