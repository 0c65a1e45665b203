/*
 * Hosts the map overlays and gives each one the same full rectangle, so they stack over the whole
 * map area. Latitude, Longitude and Zoom are read from the map control on each access rather than
 * stored here.
 */
namespace ALVITIA.Forms
{
    public sealed class MapOverlayLayoutControl : Xamarin.Forms.Layout<MapOverlayBaseControl>
    {
        private readonly MapControl _map_control;

        public double Latitude
        {
            get
            {
                return this._map_control.Latitude;
            }
        }

        public double Longitude
        {
            get
            {
                return this._map_control.Longitude;
            }
        }

        public double Zoom
        {
            get
            {
                return this._map_control.Zoom;
            }
        }

        public MapOverlayLayoutControl( MapControl map_control )
        {
            this._map_control = map_control;
        }

        protected override void LayoutChildren( double x, double y, double width, double height )
        {
            // Every overlay gets the layout's entire area; the last-added child is not shrunk or
            // offset.
            foreach( MapOverlayBaseControl c in this.Children )
                c.Layout( new Xamarin.Forms.Rectangle( x, y, width, height ) );
        }
    }
}
