/*
 * Hosts one tour planner control shared by every page instance: the first construction builds it
 * from its window context and preload data, and later constructions reuse it.
 */
using ALVITIA.Forms;
using ALVITIA.Retail.Tourplanner.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    public sealed class TourplannerMain2Page : PageControl, IPermissionsDisable
    {
        private static TourplannerMainControl _main_control;

        public TourplannerMain2Page(IWindowContext window_context, PreloadData global_data) : base(window_context, "#tourplanner")
        {
            // The field is static, so later calls ignore their own window context and preload data
            // and show the control built first.
            if (_main_control == null)
            {
                _main_control = new TourplannerMainControl(window_context, global_data);
            }

            Content = _main_control;
        }
    }
}
