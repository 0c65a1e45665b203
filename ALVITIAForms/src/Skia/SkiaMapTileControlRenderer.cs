/*
 * Draws a slippy-map view as a grid of 256-pixel image tiles centered on the element's latitude
 * and longitude at its integer zoom level. Tiles are painted into an offscreen buffer that is only
 * repainted when the map control's Generation changes, and the buffer is then copied to the
 * canvas. Each tile image is loaded by a SkiaImageMemoryHandler keyed by tile and zoom. A
 * generation counter evicts handlers that were not used in the latest pass. Clicks recenter the
 * map. Drags move it relative to a projection snapshot taken at drag start, and the wheel steps
 * the zoom.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaMapTileControlRenderer : SkiaVisualElementRenderer<MapTileControl>
    {
        public static readonly int TILE_LENGTH = 256;
        public static readonly DrawSize TILE_SIZE = new DrawSize(TILE_LENGTH, TILE_LENGTH);

        private readonly SkiaOffscreenBuffer _offscreen_buffer;
        /// <summary>
        /// Tile handlers keyed by "FloorX,FloorY,zoom". Entries persist across draws until a pass
        /// no longer touches them.
        /// </summary>
        private Dictionary<string, SkiaImageMemoryHandler> _memories;
        /// <summary>
        /// This counter is incremented once per tile pass. Handlers stamped with an older value
        /// were not visible in the last pass and get evicted.
        /// </summary>
        private long _memories_generation;
        /// <summary>
        /// The last map control Generation rendered into the offscreen buffer. A mismatch triggers
        /// a full tile redraw.
        /// </summary>
        private long _generation;
        /// <summary>
        /// This projection is frozen at drag start, so drag offsets are measured against the view
        /// as it was when dragging began.
        /// </summary>
        private MapProjection _move_projection;

        public SkiaMapTileControlRenderer(SkiaPlatform platform, MapTileControl element)
            : base(platform, element)
        {
            _memories = new Dictionary<string, SkiaImageMemoryHandler>();
            _offscreen_buffer = new SkiaOffscreenBuffer(_wrapper);
        }

        protected override Color _getBackgroundColor()
        {
            return Color.PapayaWhip;
        }

        protected override void _onRemoved()
        {
            base._onRemoved();
            _disable();
        }

        private void _disable()
        {
            // The handlers are copied out and the dictionary is emptied before any Disable call,
            // so no disabled handler stays reachable through _memories.
            var items = _memories.Values.ToImmutableArray();
            _memories.Clear();
            foreach (var item in items)
            {
                item?.Disable();
            }
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            DrawRect r = bounds;
            // The drawing rectangle shrinks by one pixel on each side, so the clipped tiles leave
            // a one-pixel margin inside the bounds.
            r.Inflate(-1, -1);

            canvas.Save();
            canvas.ClipRect(r);
            _drawTilesWrapper(canvas, r);
            canvas.Restore();
        }

        private void _drawTilesWrapper(ICanvas canvas, DrawRect bounds)
        {
            _offscreen_buffer.EnsureExists((int)bounds.Width, (int)bounds.Height);
            ISurface s = _offscreen_buffer.GetSurface();
            // Without a surface (for example when the buffer could not be created) this draw
            // paints no tiles at all.
            if (s is null)
            {
                return;
            }
            ICanvas c = s.Canvas;
            long generation = Element.MapControl.Generation;
            // While Generation is unchanged, the previous buffer contents are reused. Tiles are
            // only re-rendered after the map control changes its Generation.
            if (generation != _generation)
            {
                _generation = generation;
                c.Clear(DrawColors.Transparent);
                _drawTiles(c, bounds);
            }
            c.DrawToCanvas(canvas, new DrawPoint(0, 0));
        }

        private void _drawTiles(ICanvas canvas, DrawRect bounds)
        {
            double zoom = Element.Zoom;

            (FlooredTilePosition center_tile_pos, DrawPoint center_tile_location, int x_min, int y_min, int x_max, int y_max) = _getVisibleTiles(bounds, zoom);
            
            _makeProjection(zoom, center_tile_pos, center_tile_location);

            TextPaint tp = new TextPaint(_wrapper, Color.Black, 10, new DrawTypeface());

            // This starts a new mark pass. Every tile drawn below is stamped with this value, and
            // the sweep at the end disables the rest.
            _memories_generation++;

            for (int x = x_min; x <= x_max; x++)
            {
                for (int y = y_min; y <= y_max; y++)
                {
                    DrawPoint location = center_tile_location;
                    // Tile offsets are whole tiles relative to the tile containing the center. For
                    // example, x = -1 and y = 2 place a tile 256 pixels left of and 512 pixels
                    // below the center tile's top-left corner.
                    location.Offset(x * TILE_LENGTH, y * TILE_LENGTH);

                    FlooredTilePosition tile_pos = center_tile_pos;
                    tile_pos.Offset(x, y);

                    // The zoom is truncated in the key. At zoom 5.7, the tile at 12,34 gets the
                    // key "12,34,5", so fractional zooms at the same integer level share handlers.
                    string tag = $"{tile_pos.FloorX},{tile_pos.FloorY},{(int)zoom}";
                    if (!(_memories.TryGetValue(tag, out SkiaImageMemoryHandler memory)))
                    {
                        memory = new SkiaImageMemoryHandler(_wrapper, canvas.GetImageFactory())
                        {
                            Tag = tag,
                            Sources =
                            new ImageResource[]
                               {
                                    new UriImageResource(new Uri(_makeTileImageUrl(tile_pos, zoom))),
                                    new UriImageResource(new Uri(_makeTileImageUrl(tile_pos, zoom))),
                                    new UriImageResource(new Uri(_makeTileImageUrl(tile_pos, zoom))),
                               }.ToImmutableArray(),
                            ImageUpdatedCommand = new Command(() =>
                            {
                                // When an image finishes loading, the map control is invalidated
                                // and a Skia redraw is posted to the main thread, so the cached
                                // buffer can be repainted with the new tile.
                                Element.MapControl.InvalidateMap();
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    SendScheduleSkiaInvalidation();
                                });
                            })
                        };

                        memory.Run();

                        // The handler is cached before it is stamped, so a tile requested again in
                        // later passes reuses the same loader instead of starting another.
                        _memories[tag] = memory;
                    }
                    memory.Generation = _memories_generation;
                    DrawRect tile_rect = DrawRect.Create(location, TILE_SIZE);
                    if (memory.GetDrawImage(out DrawImage image))
                    {
                        canvas.DrawImage(image, tile_rect);
                        // Each tile gets a one-pixel outline whether or not its image has loaded,
                        // so missing tiles still show their grid cell.
                        canvas.DrawRectStroke(tile_rect, Color.PeachPuff, 1);
                    }
                    else
                    {
                        canvas.DrawRectStroke(tile_rect, Color.PeachPuff, 1);
                    }

                    Element.Projection.ScreenToWorld(tile_rect.Location);

                    GeoMath.TileToWorldPosition(tile_pos, (int)zoom, out (double x, double y) tile_lat_lon);
                }
            }

            // This is the sweep. The values are copied first so entries can be removed while
            // iterating. For example, after panning one column, the column that left the view
            // keeps the old generation and is disabled.
            foreach (var m in _memories.Values.ToImmutableArray())
            {
                if (m.Generation != _memories_generation)
                {
                    m?.Disable();
                    _memories.Remove(m.Tag);
                }
            }
        }

        private void _makeProjection(double zoom, FlooredTilePosition center_tile_pos, DrawPoint center_tile_location)
        {
            // Two reference points one tile apart diagonally are used. The center tile's corner
            // maps to its screen top-left, and the next tile diagonally maps 256 pixels right and
            // down. The projection can then convert between screen and tile coordinates.
            var mp1 = center_tile_pos;
            var mp2 = center_tile_pos + (1L, 1L);
            DrawPoint dp1 = center_tile_location;
            DrawPoint dp2 = center_tile_location + TILE_SIZE;

            Element.Projection.SetReferencePoints(zoom, mp1, dp1, mp2, dp2);
        }

        private string _makeTileImageUrl(FlooredTilePosition pos, double zoom)
        {
            return $"https://maps.tiles.example/osm_tiles/{(int)zoom}/{pos.FloorX}/{pos.FloorY}.png";
        }

        private (FlooredTilePosition tile_pos, DrawPoint top_left, int x_min, int y_min, int x_max, int y_max) _getVisibleTiles(DrawRect bounds, double zoom)
        {
            GeoMath.WorldToTilePosition((Element.Latitude, Element.Longitude), (int)zoom, out TilePosition center_tile_position);
            // The fractional part of the tile coordinate is how far the center point lies inside
            // its tile. A value of 0.25 means a quarter tile from its left edge.
            float remaining_x = (float)(center_tile_position.X - Math.Floor(center_tile_position.X));
            float remaining_y = (float)(center_tile_position.Y - Math.Floor(center_tile_position.Y));
            FlooredTilePosition center_tile_pos = center_tile_position.Floor;

            // The center tile's top-left is placed so that the exact center position lands on the
            // bounds' midpoint. For example, MidX 400 with a fraction of 0.25 puts the tile at 400
            // - 64 = 336.
            DrawPoint center_tile_location = new DrawPoint(bounds.MidX - TILE_LENGTH * remaining_x, bounds.MidY - TILE_LENGTH * remaining_y);
            int x_min = 0;
            // This searches at most 20 tiles to the left for the first column whose left edge
            // reaches the left bound. With X = 336 and Left = 0, -1 gives 80 and -2 gives -176, so
            // x_min is -2. If none qualifies, x_min stays 0.
            for (int x = 0; x >= -20; x--)
            {
                if (center_tile_location.X + x * TILE_LENGTH <= bounds.Left)
                {
                    x_min = x;
                    break;
                }
            }
            int y_min = 0;
            for (int y = 0; y >= -20; y--)
            {
                if (center_tile_location.Y + y * TILE_LENGTH <= bounds.Top)
                {
                    y_min = y;
                    break;
                }
            }
            int x_max = 0;
            // This searches rightward for the first column whose left edge reaches the right
            // bound. With X = 336 and Right = 800, offset 2 gives 848, so x_max is 2 and columns
            // -2 through 2 are drawn.
            for (int x = 0; x <= 20; x++)
            {
                if (center_tile_location.X + x * TILE_LENGTH >= bounds.Right)
                {
                    x_max = x;
                    break;
                }
            }
            int y_max = 0;
            for (int y = 0; y <= 20; y++)
            {
                if (center_tile_location.Y + y * TILE_LENGTH >= bounds.Bottom)
                {
                    y_max = y;
                    break;
                }
            }

            return (center_tile_pos, center_tile_location, x_min, y_min, x_max, y_max);
        }

        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            switch (purpose)
            {
                // Only button, left-drag and wheel purposes are hit-tested, so this control
                // receives clicks, panning and zooming.
                case HitTestPurposeKind.BUTTON_ALL:
                case HitTestPurposeKind.BUTTON_LEFT_DRAG:
                case HitTestPurposeKind.WHEEL:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        protected override bool _handleMouseLeftDown(DrawPoint p)
        {
            return true;
        }

        protected override bool _handleMouseLeftUp(DrawPoint p)
        {
            (double lat, double lon) world_pos = Element.Projection.ScreenToWorld(p);
            Element.MoveTo(world_pos);
            return true;
        }

        protected override bool _handleMouseDragStart(DrawPoint p)
        {
            Log.Debug($"{nameof(_handleMouseDragStart)}: p = {p}");

            // The projection is cloned because each tile redraw rebuilds Element.Projection. Using
            // it mid-drag would measure offsets against an already moved view.
            _move_projection = Element.Projection.Clone();
            // The map control is marked as dragging and invalidated, so it can redraw in its
            // dragging state.
            Element.MapControl.IsDragging = true;
            Element.MapControl.InvalidateMap();
            return true;
        }

        protected override bool _handleMouseDragMove(SkiaDragEventArgs e)
        {
            Log.Debug($"{nameof(_handleMouseDragMove)}: p = {e.PointCurrent}, diff origin {e.DiffOrigin}");

            DrawSize dp = e.DiffOrigin;

            // The new center is the old screen center minus the total drag offset since the start.
            // Dragging 100 pixels right centers the map on the point that was 100 pixels left of
            // center, so the content follows the pointer.
            DrawPoint p = new DrawPoint(_bounds_previous_draw.MidX, _bounds_previous_draw.MidY) - dp;
            (double lat, double lon) world_pos = _move_projection.ScreenToWorld(p);
            
            Element.MoveTo(world_pos);
            Element.MapControl.InvalidateMap();
            return true;
        }

        protected override bool _handleMouseDragStop(SkiaDragEventArgs e)
        {
            Log.Debug($"{nameof(_handleMouseDragStop)}: p = {e.PointCurrent}, diff origin {e.DiffOrigin}");
            // The dragging flag is cleared and the map invalidated here as well as on cancel, so
            // the map control leaves its dragging state either way.
            Element.MapControl.IsDragging = false;
            Element.MapControl.InvalidateMap();
            return true;
        }

        protected override bool _handleMouseDragCancel(SkiaDragEventArgs e)
        {
            Element.MapControl.IsDragging = false;
            Element.MapControl.InvalidateMap();
            return true;
        }

        protected override bool _handleMouseWheel(DrawPoint p, int delta)
        {
            // A negative delta zooms in one level from the truncated zoom, for example 3.4 to 4.
            if (delta < 0)
            {
                Element.ZoomTo((int)Element.Zoom + 1);
            }
            else
            {
                // The wheel zooms out one level from the rounded-up zoom. Zoom 3.2 gives (int)4.19
                // - 1 = 3, and an exact 3.0 gives (int)3.99 - 1 = 2.
                Element.ZoomTo((int)(Element.Zoom + 0.99) - 1);
            }

            return true;
        }
    }
}
