/*
 * A view that holds no map state of its own: its position, zoom and projection are read from the
 * MapControl it was built with, and MoveTo and ZoomTo pass straight through to that control.
 * Values can change between reads because each property goes back to the control.
 */
namespace ALVITIA.Forms
{
    public sealed class MapTileControl : Xamarin.Forms.View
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

        public MapControl MapControl
        {
            get
            {
                return this._map_control;
            }
        }

        public MapProjection Projection
        {
            get
            {
                // Returns whatever the map control's Projection property yields on each call, so
                // callers should not cache it across map moves.
                return this._map_control.Projection;
            }
        }

        public MapTileControl( MapControl map_control )
        {
            this._map_control = map_control;
        }

        public void MoveTo( (double lat, double lon) worldpos )
        {
            this._map_control.MoveTo( worldpos );
        }

        public void ZoomTo( double zoom )
        {
            this._map_control.ZoomTo( zoom );
        }
    }
}
