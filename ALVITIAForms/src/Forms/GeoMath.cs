/*
 * Converts between latitude/longitude in degrees and fractional Web Mercator tile coordinates,
 * where zoom z splits each axis into 2^z tiles, X grows east from longitude -180 and Y grows south
 * from the north edge. Each world-to-tile method has a tile-to-world inverse, for
 * GeographicCoordinates or a (lat, lon) tuple.
 */
using System;
using System.IO.Compression;

namespace ALVITIA.Forms
{
    public static class GeoMath
    {
        public static void WorldToTilePosition( GeographicCoordinates worldpos, int zoom, out TilePosition result )
        {
            (double lat_deg, double lon_deg) = worldpos.ToDoubles();
            // 1 << zoom is the tile count per axis and is a positive power of two only for zoom 0
            // to 30; at zoom 1, longitude 0 gives 180 / 360 * 2 = 1.0.
            double xtile = ( lon_deg + 180.0d ) / 360.0d * ( 1 << zoom );
            // ln(tan φ + sec φ) is 0 at the equator, so latitude 0 at zoom 1 gives (1 - 0) / 2 * 2
            // = 1.0; at ±90 the logarithm diverges.
            double ytile = ( 1.0d - Math.Log( Math.Tan( lat_deg * Math.PI / 180.0d ) + 1.0d / Math.Cos( lat_deg * Math.PI / 180.0d ) ) / Math.PI ) / 2.0d * ( 1 << zoom );
            result = new TilePosition() { X = xtile, Y = ytile };
        }

        public static void WorldToTilePosition( (double lat, double lon) worldpos, int zoom, out TilePosition result )
        {
            (double lat_deg, double lon_deg) = worldpos;
            double xtile = ( lon_deg + 180.0d ) / 360.0d * ( 1 << zoom );
            double ytile = ( 1.0d - Math.Log( Math.Tan( lat_deg * Math.PI / 180.0d ) + 1.0d / Math.Cos( lat_deg * Math.PI / 180.0d ) ) / Math.PI ) / 2.0d * ( 1 << zoom );
            result = new TilePosition() { X = xtile, Y = ytile };
        }

        public static void TileToWorldPosition( TilePosition tilepos, int zoom, out GeographicCoordinates result )
        {
            // n inverts the Y formula: tile Y 1 at zoom 1 gives n = π - 2π / 2 = 0, and atan(sinh
            // 0) gives latitude 0.
            double n = Math.PI - Math.PI * 2.0 * tilepos.Y / Math.Pow( 2, zoom );
            double lon_deg = (double)( tilepos.X / Math.Pow( 2, zoom ) * 360.0 - 180.0 );
            double lat_deg = (double)( 180.0 / Math.PI * Math.Atan( Math.Sinh( n ) ) );
            result = GeographicCoordinates.FromDoubles( lat_deg, lon_deg );
        }

        public static void TileToWorldPosition( TilePosition tilepos, int zoom, out (double lat, double lon) result )
        {
            double n = Math.PI - Math.PI * 2.0 * tilepos.Y / Math.Pow( 2, zoom );
            double lon_deg = (double)( tilepos.X / Math.Pow( 2, zoom ) * 360.0 - 180.0 );
            double lat_deg = (double)( 180.0 / Math.PI * Math.Atan( Math.Sinh( n ) ) );
            result = (lat_deg, lon_deg);
        }

        /// <summary>
        /// Same as the TilePosition overloads, but reads FloorX and FloorY instead of X and Y.
        /// </summary>
        public static void TileToWorldPosition( FlooredTilePosition tilepos, int zoom, out GeographicCoordinates result )
        {
            double n = Math.PI - Math.PI * 2.0 * tilepos.FloorY / Math.Pow( 2, zoom );
            double lon_deg = (double)( tilepos.FloorX / Math.Pow( 2, zoom ) * 360.0 - 180.0 );
            double lat_deg = (double)( 180.0 / Math.PI * Math.Atan( Math.Sinh( n ) ) );
            result = GeographicCoordinates.FromDoubles( lat_deg, lon_deg );
        }

        public static void TileToWorldPosition( FlooredTilePosition tilepos, int zoom, out (double lat, double lon) result )
        {
            double n = Math.PI - Math.PI * 2.0 * tilepos.FloorY / Math.Pow( 2, zoom );
            double lon_deg = (double)( tilepos.FloorX / Math.Pow( 2, zoom ) * 360.0 - 180.0 );
            double lat_deg = (double)( 180.0 / Math.PI * Math.Atan( Math.Sinh( n ) ) );
            result = (lat_deg, lon_deg);
        }
    }
}
