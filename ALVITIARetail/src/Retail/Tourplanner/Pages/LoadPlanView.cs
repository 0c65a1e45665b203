/*
 * Builds a start page that centers two fixed-width buttons in a grid; the first button replaces
 * this page's tab with a closable tab that opens a saved plan. The tab control passed in is used
 * from the button command, so this page has to be the content of one of that control's tabs for
 * its own tab to be found and removed.
 */
using ALVITIA.AppEnvironment;
using ALVITIA.Barcode;
using ALVITIA.Forms;
using ALVITIA.Location;
using ALVITIA.Models;
using ALVITIA.Network;
using ALVITIA.Standard;
using ALVITIA.Storage;
using ALVITIA.StringTable;
using ALVITIA.Xls;
using Markdig;
using Xamarin.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    /// <summary>
    /// Start page that offers to open a saved plan in a new tab.
    /// </summary>
    public sealed class LoadPlanView : Grid
    {
        private readonly IWindowContext _window_context;
        private readonly TourplannerMainControl _parent;
        private readonly DesktopTabControl _tabcontrol;

        private readonly TextButton _button_load_database;
        private readonly TextButton _button_import_operation;

        /// <summary>
        /// window_context is handed to every child control built here, while parent and tabcontrol
        /// are passed on to the view that is created when a plan is to be loaded.
        /// </summary>
        public LoadPlanView(IWindowContext window_context, TourplannerMainControl parent, DesktopTabControl tabcontrol)
        {
            _window_context = window_context;
            _parent = parent;
            _tabcontrol = tabcontrol;

            // Nine rows: the star rows at the top and bottom share the leftover height equally,
            // which centers the block vertically; rows 1 and 5 are auto-sized, rows 3 and 7 are
            // 32-pixel button rows, and rows 2, 4 and 6 add 10, 20 and 10 pixels of gap.
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Absolute) });
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(32, GridUnitType.Absolute) });
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
            this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Absolute) });
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(32, GridUnitType.Absolute) });
            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // The auto-sized middle column takes the width of its widest child, such as the
            // 200-wide buttons, and the two equal star columns on either side center it
            // horizontally.
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Placed in the auto-sized row 1, so that row takes this control's height as spacing
            // above the first button; the next control does the same in row 5.
            var empty_left = new TextControl(window_context);
            Grid.SetRow(empty_left, 1);
            Grid.SetColumn(empty_left, 1);

            var empty_right = new TextControl(window_context);
            Grid.SetRow(empty_right, 5);
            Grid.SetColumn(empty_right, 1);

            _button_load_database = new TextButton(window_context) { Text = "Planung öffnen", WidthRequest = 200 };
            _button_load_database.ClickedCommand = new Command(() =>
            {
                // The start page's own tab is removed before the new one is added, so the load
                // view takes its place instead of opening beside it.
                tabcontrol.RemoveTab(tabcontrol.FindTabWithContent(this));
                // The tab content comes from this factory, which ignores its argument and builds a
                // new LoadPlanFromSaveView with the same window context, main control and tab
                // control.
                var tabitem = new DesktopTabItem(window_context, "Planung öffnen", "load_tourplan_from_database",
                    (p)=> {
                        return new LoadPlanFromSaveView(_window_context, parent, _tabcontrol);
                    }) { IsClosable = true };
                _tabcontrol.AddTab(tabitem);
                _tabcontrol.FocusTab(tabitem);
            });
            Grid.SetRow(_button_load_database, 3);
            Grid.SetColumn(_button_load_database, 1);

            _button_import_operation = new TextButton(window_context) { Text = "Tatsächlich gefahrene Strecken anzeigen", WidthRequest = 200 };
            _button_import_operation.ClickedCommand = new Command(() =>
            {
                return;
            });
            Grid.SetRow(_button_import_operation, 7);
            Grid.SetColumn(_button_import_operation, 1);

            this.Children.Add(empty_left);
            this.Children.Add(empty_right);
            this.Children.Add(_button_load_database);
            this.Children.Add(_button_import_operation);
        }


    }

}
