using ALVITIA.Forms;
using ALVITIA.Retail.Tourplanner.Pages;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Entry of the tour planner from the menu: it explains the planner and opens the tenant
    /// selection, which loads a tenant's data and opens the planner itself.
    /// </summary>
    public sealed class TourplannerPage : PageControl
    {
        public TourplannerPage(IWindowContext window_context)
            : base(window_context, "#tourplanner")
        {
            Content = new StackLayout
            {
                Padding = new Thickness(10),
                Spacing = 10,
                Children =
                {
                    new TextControl(window_context) { Text = "#tourplanner description".Translate(), LineBreakMode = LineBreakMode.WordWrap },
                    new TextButton(window_context)
                    {
                        Text = "#open tourplanner".Translate(),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ClickedCommand = new Command(() => _window_context.GetNavigation().NavigateTo(new TourplannerSelectTenantPage(_window_context))),
                    },
                },
            };
        }
    }
}
