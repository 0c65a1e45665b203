/*
 * Shows a dropdown for switching between the vehicle and carsharing record pages. Load builds two
 * options keyed by enum names and preselects the current page's key. Choosing the other key opens
 * a new create page for that type.
 */
using System.Collections.Generic;
using Xamarin.Forms;

using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    public class TimePageSwitch_VehicleCarsharing : ContentView
    {
        // runtime
        private readonly IWindowContext _window_context;

        // controls
        private readonly SelectBox _dropdown_page;

        //--------

        public TimePageSwitch_VehicleCarsharing(IWindowContext window_context)
        {
            // runtime
            _window_context = window_context;

            // init layout
            _dropdown_page = new SelectBox(window_context) { HorizontalOptions = LayoutOptions.FillAndExpand };
            Content = _dropdown_page;
        }

        //--------

        public void Load(TimeRecordType? current_page)
        {
            // A null page becomes an empty key, which matches neither option, so either choice
            // navigates.
            var current_page_as_string = current_page.HasValue ? current_page.Value.ToString() : string.Empty;

            IReadOnlyList<Option> options = new Option[]
            {
                Option.From(TimeRecordType.VEHICLE.ToString(), "Fahrer"),
                Option.From(TimeRecordType.CARSHARING.ToString(), "Mitfahrer"),
            };
            _dropdown_page.Source = OptionSource.Create(() => options, () => current_page_as_string);
            _dropdown_page.OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e =>
            {
                // Choosing the key of the current page does nothing, so the open page is not
                // opened again.
                if (e.NewOptionKey == current_page_as_string)
                    return;
                else if (e.NewOptionKey == TimeRecordType.CARSHARING.ToString())
                    _window_context.GetNavigation().NavigateTo(new TimeRecordPage_Carsharing(_window_context, EditPageMode.CREATE), NavigationFlags.SKIP_FORCE_MODAL_VIA_NAVIGATION_STACK);
                else if (e.NewOptionKey == TimeRecordType.VEHICLE.ToString())
                    _window_context.GetNavigation().NavigateTo(new TimeRecordPage_Vehicle(_window_context, EditPageMode.CREATE), NavigationFlags.SKIP_FORCE_MODAL_VIA_NAVIGATION_STACK);
            });
        }
    }
}
