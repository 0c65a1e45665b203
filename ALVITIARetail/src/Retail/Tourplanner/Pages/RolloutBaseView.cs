/*
 * Abstract grid base for rollout views that keeps the window context and the tourplanner context
 * in protected read-only fields for subclasses to use.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    public abstract class RolloutBaseView : Grid
    {
        protected readonly IWindowContext _window_context;
        protected readonly TourplannerContext _context;

        protected RolloutBaseView(IWindowContext window_context, TourplannerContext context)
        {
            _window_context = window_context;
            _context = context;
        }
    }
}
