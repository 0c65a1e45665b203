using System;
using System.Threading;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A tile map (MapTileControl) with overlays on top (OverlayLayout), around a centre and a
	/// zoom level. Every change of the view bumps Generation, which tells the tile renderer and
	/// the overlays to draw again.
	/// </summary>
	public sealed class MapControl : Grid
	{
		public const double ZOOM_MIN = 2;
		public const double ZOOM_MAX = 19;

		private long _generation;

		public MapControl()
		{
			TileControl = new MapTileControl(this);
			OverlayLayout = new MapOverlayLayoutControl(this);
			Children.Add(TileControl);
			Children.Add(OverlayLayout);
		}

		public MapTileControl TileControl { get; }
		public MapOverlayLayoutControl OverlayLayout { get; }

		/// <summary>
		/// Maps screen points to world positions; the tile renderer sets it on each draw.
		/// </summary>
		public MapProjection Projection { get; } = new MapProjection();

		/// <summary>
		/// The centre; it starts in the middle of Germany.
		/// </summary>
		public double Latitude { get; private set; } = 51.1657;
		public double Longitude { get; private set; } = 10.4515;
		public double Zoom { get; private set; } = 6;

		public long Generation => Interlocked.Read(ref _generation);

		/// <summary>
		/// Set while the user drags the map.
		/// </summary>
		public bool IsDragging { get; set; }

		/// <summary>
		/// Centres the map on (latitude, longitude) in degrees.
		/// </summary>
		public void MoveTo((double lat, double lon) worldpos)
		{
			Latitude = Math.Max(-85.0511, Math.Min(85.0511, worldpos.lat));
			Longitude = worldpos.lon;
			InvalidateMap();
		}

		public void ZoomTo(double zoom)
		{
			Zoom = Math.Max(ZOOM_MIN, Math.Min(ZOOM_MAX, zoom));
			InvalidateMap();
		}

		/// <summary>
		/// The map and its overlays draw again.
		/// </summary>
		public void InvalidateMap()
		{
			Interlocked.Increment(ref _generation);
			TileControl.SkiaRendererInvalidate();
			foreach (var overlay in OverlayLayout.Children)
			{
				overlay.SkiaRendererInvalidate();
			}
		}
	}
}
