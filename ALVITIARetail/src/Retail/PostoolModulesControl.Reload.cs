using System.Linq;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public sealed partial class PostoolModulesControl
    {
        /// <summary>
        /// Reads the module slots of the POS tool's type and its stored modules (without those
        /// marked for removal and those picked up), then rebuilds the cards (on the main thread)
        /// with the pending additions. Without a POS tool the control is emptied.
        /// </summary>
        private void _reload()
        {
            var parent_postool = _postool;
            if (parent_postool == null)
            {
                _onMainThread(() => this.Children.Clear());
                return;
            }
            var type_postool_modules = _wrapper.Get<ListTypePostoolModuleService>().GetBy(parent_postool.server_id,
                m => m.type_postool_module_parent_type_postool_id == parent_postool.type_postool_id);
            var removed_keys = _unsaved_removed_modules.Select(p => p.unique_key).ToHashSet();
            var postools_of_modules = _wrapper.Get<PostoolService>().GetBy(parent_postool.server_id,
                    p => p.parent_postool_id == parent_postool.id && p.postool_is_module == 1u)
                .Where(p => p.postool_time_pickup.IsNull() && !removed_keys.Contains(p.unique_key))
                .ToList();
            var unsaved_postools_of_modules = _unsaved_added_modules.ImmutableArray;
            _onMainThread(() => _update(parent_postool, type_postool_modules, postools_of_modules, unsaved_postools_of_modules));
        }

        /// <summary>
        /// On the main thread the action runs at once (a synchronous update), from elsewhere it is posted there.
        /// </summary>
        private static void _onMainThread(System.Action action)
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(action);
            }
            else
            {
                action();
            }
        }
    }
}
