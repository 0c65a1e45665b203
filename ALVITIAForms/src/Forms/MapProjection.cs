/*
 * Maps between screen points and world positions by linear interpolation through two reference
 * pairs, each a tile position and the screen point it falls on. Tile coordinates go through
 * GeoMath at the stored integer zoom. SetReferencePoints must run before any conversion, as all
 * four fields feed each result.
 */
namespace ALVITIA.Forms
{
    public sealed class MapProjection
    {
        private int _zoom;
        private FlooredTilePosition _a_tile;
        private FlooredTilePosition _b_tile;
        private ALVITIA.Skia.DrawPoint _a_screen;
        private ALVITIA.Skia.DrawPoint _b_screen;

        public int Zoom
        {
            get
            {
                return this._zoom;
            }
        }

        public MapProjection Clone()
        {
            MapProjection r = new MapProjection();
            r.SetReferencePoints( this._zoom, _a_tile, _a_screen, _b_tile, _b_screen );
            return r;
        }

        public void SetReferencePoints( double zoom, FlooredTilePosition a_tile, ALVITIA.Skia.DrawPoint a_screen, FlooredTilePosition b_tile, ALVITIA.Skia.DrawPoint b_screen )
        {
            // The cast truncates, so 3.7 becomes 3; Clone passes this integer back in and keeps
            // it.
            this._zoom = (int)zoom;
            this._a_tile = a_tile;
            this._b_tile = b_tile;
            this._a_screen = a_screen;
            this._b_screen = b_screen;
        }

        public (double lat, double lon) ScreenToWorld( ALVITIA.Skia.DrawPoint screenpos )
        {
            // Interpolates on each axis: with tile (10, 20) at screen (0, 0) and tile (11, 21) at
            // (256, 256), screen (128, 64) gives tile (10.5, 20.25). The two screen points must
            // differ in X and in Y.
            double tile_x = _a_tile.FloorX + (screenpos.X - _a_screen.X) * (_b_tile.FloorX - _a_tile.FloorX) / (_b_screen.X - _a_screen.X);
            double tile_y = _a_tile.FloorY + (screenpos.Y - _a_screen.Y) * (_b_tile.FloorY - _a_tile.FloorY) / (_b_screen.Y - _a_screen.Y);
            GeoMath.TileToWorldPosition( new TilePosition( tile_x, tile_y ), this._zoom, out (double lat, double lon) result );
            return result;
        }

        public GeographicCoordinates ScreenToWorld( (float x, float y) screenpos )
        {
            (double lat, double lon) = ScreenToWorld( new ALVITIA.Skia.DrawPoint( screenpos.x, screenpos.y ) );
            return GeographicCoordinates.FromDoubles( lat, lon );
        }

        public ALVITIA.Skia.DrawPoint WorldToScreen( (double lat, double lon) worldpos )
        {
            GeoMath.WorldToTilePosition( worldpos, this._zoom, out TilePosition tilepos );
            (double x, double y) = tilepos;
            // Inverse of ScreenToWorld; the two reference tiles must differ in FloorX and in
            // FloorY.
            double screen_x = _a_screen.X + (x - _a_tile.FloorX) * (_b_screen.X - _a_screen.X) / (_b_tile.FloorX - _a_tile.FloorX);
            double screen_y = _a_screen.Y + (y - _a_tile.FloorY) * (_b_screen.Y - _a_screen.Y) / (_b_tile.FloorY - _a_tile.FloorY);
            return new ALVITIA.Skia.DrawPoint( (float)screen_x, (float)screen_y );
        }

        public (int x, int y) WorldToScreen( GeographicCoordinates worldpos )
        {
            ALVITIA.Skia.DrawPoint r = this.WorldToScreen( worldpos.ToDoubles() );
            // Casting truncates toward zero, so 12.9 becomes 12 and -0.5 becomes 0.
            return ((int)r.X, (int)r.Y);
        }
    }
}
