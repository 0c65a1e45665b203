/*
 * Hosts a map control that fills a single-cell grid and attaches one density overlay, which
 * receives the same density list. The tab shown and hidden notifications do nothing, and
 * refreshing only asks the map to invalidate itself.
 */
using System.Collections.Generic;
using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    /// <summary>
    /// Map page that shows the shop density as a heat map.
    /// </summary>
    public sealed class MasterdataDensityView : Grid, IDesktopTabContentControl
    {
        private readonly IWindowContext _window_context;
        private readonly IReadOnlyList<DensityPoint> _densities;

        private readonly MapControl _mapcontrol;

        public MasterdataDensityView(IWindowContext window_context, IReadOnlyList<DensityPoint> densities)
        {
            _window_context = window_context;
            _densities = densities;

            this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            _mapcontrol = new MapControl();
            _mapcontrol.OverlayLayout.Children.Add(new MasterdataDensityOverlayDataView(_window_context, this, _mapcontrol, densities));

            this.Children.Add(_mapcontrol);
        }

        void IDesktopTabContentControl.SendTabShown(DesktopTabItem item, DesktopTabControl tabcontrol) { }

        void IDesktopTabContentControl.SendTabHidden(DesktopTabItem item, DesktopTabControl tabcontrol) { }

        /// <summary>
        /// Forwards to the map control; the overlay redraws its heat map only when the map's
        /// generation differs from the one it last rendered.
        /// </summary>
        public void RefreshMap()
        {
            _mapcontrol.InvalidateMap();
        }
    }
}
