/*
 * Builds the right-hand pane of the rollout screen: a tab control takes the star-sized top row,
 * and an exec view sits in a fixed 120-pixel row beneath it. Seven content views are each created
 * once in the constructor and wrapped in a non-closable tab. Each tab's factory returns that same
 * instance, so switching tabs reuses a view and keeps its state. Every child view receives this
 * pane as its parent and shares the same context. The exposed view properties let other views
 * reach their siblings, for example to refresh them.
 */
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Retail.Tourplanner.Globalization;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    public sealed class RolloutRightView : RolloutBaseView
    {
        private readonly DesktopTabControl _tabcontrol;

        /// <summary>
        /// The enclosing rollout view, exposed through RolloutView.
        /// </summary>
        private readonly RolloutView _parent;

        /// <summary>
        /// Placed outside the tab control, so it stays visible whichever tab is selected.
        /// </summary>
        private readonly RolloutExecView _exec_view;

        private readonly DesktopTabItem _plan_item;
        private readonly RolloutPlanView _plan_view;

        /// <summary>
        /// Despite its name, this field holds the RolloutToursView of the "Touren" tab, which
        /// ToursView returns.
        /// </summary>
        private readonly DesktopTabItem _tour_groups_item;
        private readonly RolloutToursView _tour_groups_view;

        /// <summary>
        /// Despite its name, this field holds the RolloutStartingpointsView of the "Startpunkte"
        /// tab, which StartingpointsView returns.
        /// </summary>
        private readonly DesktopTabItem _tours_item;
        private readonly RolloutStartingpointsView _tours_view;

        private readonly DesktopTabItem _teams_item;
        private readonly RolloutTeamsView _teams_view;

        private readonly DesktopTabItem _operations_item;
        private readonly RolloutOperationsView _operations_view;

        private readonly DesktopTabItem _shops_item;
        private readonly RolloutShopsView _shops_view;

        private readonly DesktopTabItem _import_item;
        private readonly RolloutImportView _import_view;

        public RolloutView RolloutView
        {
            get
            {
                return _parent;
            }
        }

        public RolloutToursView ToursView
        {
            get
            {
                return _tour_groups_view;
            }
        }

        public RolloutStartingpointsView StartingpointsView
        {
            get
            {
                return _tours_view;
            }
        }

        public RolloutTeamsView TeamsView
        {
            get
            {
                return _teams_view;
            }
        }

        public RolloutOperationsView OperationsView
        {
            get
            {
                return _operations_view;
            }
        }

        public RolloutShopsView ShopsView
        {
            get
            {
                return _shops_view;
            }
        }

        public RolloutRightView(
            IWindowContext window_context,
            TourplannerContext context,
            RolloutView parent) : base(window_context, context)
        {
            _parent = parent;
            RowSpacing = 0;

            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // The exec row has a fixed height of 120, and the tab row takes the remaining height.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(120, GridUnitType.Absolute) });

            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            // rows

            _tabcontrol = new DesktopTabControl(_window_context);
            // The tab control fills row 0, the star-sized row.
            Grid.SetRow(_tabcontrol, 0);
            Grid.SetColumn(_tabcontrol, 0);
            Children.Add(_tabcontrol);

            // The exec view is built before any tab views and, like them, gets this pane as its
            // parent.
            _exec_view = new RolloutExecView(_window_context, this, context);
            Grid.SetRow(_exec_view, 1);
            Grid.SetColumn(_exec_view, 0);
            Children.Add(_exec_view);

            // plan

            _plan_view = new RolloutPlanView(_window_context, this, context);
            // The factory ignores its DesktopTabControl argument and returns the view built just
            // above, so content is created eagerly. IsClosable false keeps the tab from being
            // closed.
            _plan_item = new DesktopTabItem(_window_context, "Planung", "plan", (DesktopTabControl p) => { return _plan_view; })
            { IsClosable = false };
            _tabcontrol.AddTab(_plan_item);

            // tours

            _tour_groups_view = new RolloutToursView(_window_context, this, context);
            _tour_groups_item = new DesktopTabItem(_window_context, "Touren", "tours", (DesktopTabControl p) => { return _tour_groups_view; })
            { IsClosable = false };
            _tabcontrol.AddTab(_tour_groups_item);

            _tours_view = new RolloutStartingpointsView(_window_context, this, context);
            // This tab uses the key "tours", the same key as the "Touren" tab, but a different
            // title and view.
            _tours_item = new DesktopTabItem(_window_context, "Startpunkte", "tours", (DesktopTabControl p) => { return _tours_view; })
            { IsClosable = false };
            _tabcontrol.AddTab(_tours_item);

            // teams

            _teams_view = new RolloutTeamsView(_window_context, this, context);
            _teams_item = new DesktopTabItem(_window_context, "Teams", "teams", (DesktopTabControl p) => { return _teams_view; })
            { IsClosable = false };
            _tabcontrol.AddTab(_teams_item);

            // operations

            _operations_view = new RolloutOperationsView(_window_context, this, context);
            // The operations view is the instance that OperationsView returns, so callers can
            // reach its UpdateGrid.
            _operations_item = new DesktopTabItem(_window_context, "Teilbereiche", "operations", (DesktopTabControl p) => { return _operations_view; })
            { IsClosable = false };
            _tabcontrol.AddTab(_operations_item);

            // shops

            _shops_view = new RolloutShopsView(_window_context, this, context);
            _shops_item = new DesktopTabItem(_window_context, "Shops", "shops", (DesktopTabControl p) => { return _shops_view; })
            { IsClosable = false };
            _tabcontrol.AddTab(_shops_item);

            // import

            _import_view = new RolloutImportView(_window_context, this, context);
            // The import/export tab is added last. The constructor then focuses the plan tab,
            // after every tab is registered.
            _import_item = new DesktopTabItem(_window_context, "Import/Export", "import", (DesktopTabControl p) => { return _import_view; })
            { IsClosable = false };
            _tabcontrol.AddTab(_import_item);

            // focus

            _tabcontrol.FocusTab(_plan_item);
        }
    }
}
