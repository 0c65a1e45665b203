/*
 * Hosts the rollout planning page as a two-column grid, with a left view in the wider column and a
 * right view in the narrower one, both sharing the page's TourplannerContext. The constructor
 * registers a nested updater with the rollout, and that updater turns special events into
 * refreshes of particular child views. The first time the tab is shown, missing teams are added
 * and a map-invalidate event is sent, which the updater handles by refreshing the left view's map.
 */
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Tourplanner.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    public sealed class RolloutView : Grid, IDesktopTabContentControl, IWindowContextReference
    {
        private readonly IWindowContext _window_context;
        private readonly TourplannerContext _context;
        private readonly PreloadData _global_data;

        private readonly RolloutLeftView _side_left;
        private readonly RolloutRightView _side_right;
        private readonly TourplannerMainControl _main_control;

        /// <summary>
        /// Guards the one-time setup in SendTabShown. It is set before the setup calls run, so
        /// later tab shows do nothing even if those calls throw.
        /// </summary>
        private bool _isInitialized;

        public TourplannerContext Context { get { return _context; } }
        public PreloadData GlobalData { get { return _global_data; } }
        public RolloutLeftView LeftView { get { return _side_left; } }
        public RolloutRightView RightView { get { return _side_right; } }
        public TourplannerMainControl MainControl { get { return _main_control; } }

        public RolloutView(IWindowContext window_context, TourplannerContext context, PreloadData global_data, TourplannerMainControl main_control)
        {
            _window_context = window_context;
            _context = context;
            _global_data = global_data;
            _main_control = main_control;

            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            // Columns split the width 5:4 after spacing, so a grid 905 wide with 5 spacing gives
            // 500 to the left view and 400 to the right.
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(5, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(4, GridUnitType.Star) });
            ColumnSpacing = 5.0;

            // The left view gets this page while _side_right is still unassigned, so RightView
            // returns null during its construction, and LeftView does too.
            _side_left = new RolloutLeftView(_window_context, _context, this);
            _side_left.SetRow(0);
            _side_left.SetColumn(0);
            Children.Add(_side_left);

            _side_right = new RolloutRightView(_window_context, _context, this);
            _side_right.SetRow(0);
            _side_right.SetColumn(1);
            Children.Add(_side_right);

            // The updater is registered only after both side views exist, because its handler
            // dereferences LeftView and RightView.
            _context.Rollout.AddRolloutObject(new RolloutUserInterfaceUpdater(_context.Rollout, this));
        }

        IWindowContext IWindowContextReference.GetWindowContext()
        {
            return _window_context;
        }

        void IDesktopTabContentControl.SendTabShown(DesktopTabItem item, DesktopTabControl tabcontrol)
        {
            if(!_isInitialized)
            {
                _isInitialized = true;
                _context.Rollout.Teams.AddMissing();
                _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_INVALIDATE_MAP);
            }
        }

        void IDesktopTabContentControl.SendTabHidden(DesktopTabItem item, DesktopTabControl tabcontrol)
        {
        }

        public void OpenShopDialog(RolloutShop shop)
        {
        }

        /// <summary>
        /// A null tour is ignored. Otherwise the tour is added to the left view and then focused
        /// there. With no await inside, the method runs to completion synchronously.
        /// </summary>
        public async void OpenTourDialog(RolloutTour tour)
        {
            if (tour == null)
                return;

            LeftView.AddTour(tour);
            LeftView.FocusTour(tour);
        }

        public class RolloutUserInterfaceUpdater : RolloutObject
        {
            private readonly RolloutView _parent;

            public RolloutUserInterfaceUpdater(Rollout rollout, RolloutView parent) : base(rollout)
            {
                _parent = parent;
            }

            /// <summary>
            /// Each flag is tested on its own, so one combined event can trigger several refreshes
            /// in this order: teams, map, tour grid, starting-point grid, shop grid.
            /// </summary>
            public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
            {
                if (e.IsAny(RolloutSpecialEvent.COMMAND_DATA_TEAM_REBUILD))
                {
                    // Missing teams are added before the grid is rebuilt, so the rebuilt grid
                    // includes them.
                    Rollout.Teams.AddMissing();
                    _parent.RightView.TeamsView.RebuildGrid();
                }

                if (e.IsAny(RolloutSpecialEvent.COMMAND_INVALIDATE_MAP))
                    _parent.LeftView.MapView.RefreshMap();

                if (e.IsAny(RolloutSpecialEvent.COMMAND_GRID_TOUR_REBUILD))
                    _parent.RightView.ToursView.RebuildGrid();

                if (e.IsAny(RolloutSpecialEvent.COMMAND_GRID_STARTINGPOINT_REBUILD))
                    _parent.RightView.StartingpointsView.RebuildGrid();

                if (e.IsAny(RolloutSpecialEvent.COMMAND_GRID_SHOP_REBUILD))
                    _parent.RightView.ShopsView.UpdateGrid();
            }
        }
    }
}
