/*
 * Shows a map that fills the view's single star-sized grid cell, with two overlay views stacked on
 * the map's overlay layout: a data overlay and then a menu overlay. Both overlays receive this
 * view, the shared window context and tourplanner context, the map control itself and the parent
 * rollout view's GlobalData. The tab show and hide hooks do nothing. RefreshMap only asks the map
 * to redraw.
 */
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Retail.Tourplanner.Globalization;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    public sealed class RolloutMapView : RolloutBaseView, IDesktopTabContentControl
    {
        /// <summary>
        /// Kept so the overlays and other callers can reach the enclosing rollout view through
        /// RolloutView.
        /// </summary>
        private readonly RolloutView _parent;

        private readonly MapControl _mapcontrol;

        public RolloutView RolloutView
        {
            get
            {
                return _parent;
            }
        }

        public RolloutMapView(
            IWindowContext window_context,
            RolloutView parent,
            TourplannerContext context) : base(window_context, context)
        {
            _parent = parent;

            RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });
            ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(5, GridUnitType.Star)
            });

            _mapcontrol = new MapControl();
            // Overlays are added in this order, data overlay first and menu overlay second. Both
            // hold the same map control so they can act on it directly.
            _mapcontrol.OverlayLayout.Children.Add(new RolloutMapOverlayDataView(_window_context, this, _context, _mapcontrol, parent.GlobalData));
            _mapcontrol.OverlayLayout.Children.Add(new RolloutMapOverlayMenuView(_window_context, this, _context, _mapcontrol, parent.GlobalData));
            Children.Add(_mapcontrol);
        }

        /// <summary>
        /// Showing or hiding the tab needs no handling; the map and its overlays stay built while
        /// hidden.
        /// </summary>
        void IDesktopTabContentControl.SendTabShown(DesktopTabItem item, DesktopTabControl tabcontrol) { }

        void IDesktopTabContentControl.SendTabHidden(DesktopTabItem item, DesktopTabControl tabcontrol) { }

        public void RefreshMap()
        {
            // Only invalidates the existing map, so the overlays and map control are kept rather
            // than rebuilt.
            _mapcontrol.InvalidateMap();
        }
    }
}
