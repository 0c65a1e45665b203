/*
 * Renders a translucent heat map of density values over a map control. Each draw makes sure an
 * offscreen Skia surface of the draw size exists, re-renders it only when the map's generation
 * number differs from the one last rendered, and then copies the surface onto the target canvas.
 * Rendering walks the bounds in 5-pixel cells, converts each cell's center to world coordinates,
 * looks up the density there and maps it to a color on a blue, green, yellow, red ramp, caching
 * the color for each world location.
 */
using System;
using System.Collections.Generic;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Skia;
using ALVITIA.Standard;
using ALVITIA.Xls;
using SkiaSharp;
using Xamarin.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    /// <summary>
    /// Map overlay that draws the shop density as a heat map.
    /// </summary>
    public sealed class MasterdataDensityOverlayDataView : MapOverlayBaseControl
    {
        private readonly MasterdataDensityView _parent;
        private readonly MapControl _mapcontrol;
        private readonly IReadOnlyList<DensityPoint> _densities;

        public DayNumber? PreselectedDayNumber;

        private readonly SkiaOffscreenBuffer _offscreen_buffer;
        /// <summary>
        /// Generation of the map last rendered into the offscreen buffer; any differing map
        /// generation triggers a full clear and redraw.
        /// </summary>
        private long _generation = 0;

        /// <summary>
        /// Colors already computed for a world location, so reaching the same coordinates again
        /// skips the density lookup.
        /// </summary>
        private readonly Cache<GeographicCoordinates, DrawColor> _cache_color_of_location = Cache.Create<GeographicCoordinates, DrawColor>();

        public MasterdataDensityOverlayDataView(IWindowContext window_context, MasterdataDensityView parent, MapControl mapcontrol, IReadOnlyList<DensityPoint> densities) : base(window_context)
        {
            _parent = parent;
            _mapcontrol = mapcontrol;
            _densities = densities;

            _offscreen_buffer = new SkiaOffscreenBuffer(window_context.Wrapper);
        }

        public override void DrawWithSkia(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            _offscreen_buffer.EnsureExists(draw_info.DrawWidth, draw_info.DrawHeight);
            var offscreen_surface = _offscreen_buffer.GetSurface();
            // Without a surface nothing is drawn for this frame.
            if (offscreen_surface == null)
                return;

            var ocanvas = offscreen_surface.Canvas;
            var generation = this._mapcontrol.Generation;
            if (generation != _generation)
            {
                _generation = generation;
                ocanvas.Clear(DrawColors.Transparent);
                this._drawOverlay(ocanvas, bounds);
            }

            // Runs on every draw, even when no re-render happened, so the last rendered overlay
            // stays visible.
            ocanvas.DrawToCanvas(canvas, new DrawPoint(0, 0));
        }

        public void _drawOverlay(ICanvas canvas, DrawRect bounds)
        {
            var zoom = this._mapcontrol.Zoom;
            this._drawOverlayDensity(canvas, zoom, bounds);
        }

        private void _drawOverlayDensity(ICanvas canvas, double zoom, DrawRect bounds)
        {
            for (int x = 0; x < bounds.Width; x += 5)
            {
                for (int y = 0; y < bounds.Height; y += 5)
                {
                    // Samples the middle of the 5x5 cell at offset (2,2); for example, the cell at
                    // x=10, y=5 is colored from the density at screen point (12,7).
                    var location = this._mapcontrol.Projection.ScreenToWorld((x + 2, y + 2));
                    // The density is turned into a ramp color and given alpha 60, so the map
                    // beneath stays visible.
                    var color = _cache_color_of_location.Get(base._wrapper, location, loc =>
                        _getHeatMapColor(_densities.FindDensity(location)).WithAlpha(60)
                    );

                    canvas.DrawRectFill(DrawRect.Create(new(x, y), new(5, 5)), color);
                }
            }
        }

        /// <summary>
        /// Color stops as red, green, blue fractions from 0 to 1: blue, green, yellow, red, spaced
        /// evenly over the value range 0 to 1.
        /// </summary>
        private static (double X, double Y, double Z)[] _heatmap_colors = new[] {
            (0.0, 0.0, 1.0),
            (0.0, 1.0, 0.0),
            (1.0, 1.0, 0.0),
            (1.0, 0.0, 0.0)};

        /// <summary>
        /// Values at or below 0 give the first stop and values at or above 1 the last; in between,
        /// the value is scaled by the three gaps and blended linearly between the two neighbouring
        /// stops. Example: 0.5 scales to 1.5, so idx1 is 1 (green), idx2 is 2 (yellow) and the
        /// fraction is 0.5, giving r 0.5, g 1, b 0, which become the bytes 127, 255, 0.
        /// </summary>
        private static DrawColor _getHeatMapColor(double value)
        {
            var idx1 = 0;
            var idx2 = 0;
            double fractBetween = 0.0;

            if (value <= 0.0)
            {
                idx1 = idx2 = 0;
            }
            else if (value >= 1.0)
            {
                idx1 = idx2 = _heatmap_colors.Length - 1;
            }
            else
            {
                value = (value * (_heatmap_colors.Length - 1));
                idx1 = (int)Math.Floor(value);
                idx2 = idx1 + 1;
                fractBetween = value - idx1;
            }

            var r = ((_heatmap_colors[idx2].X - _heatmap_colors[idx1].X) * fractBetween) + _heatmap_colors[idx1].X;
            var g = ((_heatmap_colors[idx2].Y - _heatmap_colors[idx1].Y) * fractBetween) + _heatmap_colors[idx1].Y;
            var b = ((_heatmap_colors[idx2].Z - _heatmap_colors[idx1].Z) * fractBetween) + _heatmap_colors[idx1].Z;

            return new DrawColor((byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }

        private void _drawOverlayStaticShops(SKCanvas canvas, double zoom, Rollout rollout)
        {
            using var dark_paint = new SKPaint
            {
                Color = SKColors.White,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 1,
                IsAntialias = true,
            };
            using var shop_paint = new SKPaint
            {
                IsAntialias = true,
            };

            foreach (var shop in rollout.Shops)
            {
                if (shop.IsSelected == false)
                {
                    continue;
                }

                shop_paint.Color = SKColors.Black;

                var (screen_x, screen_y) = _mapcontrol.Projection.WorldToScreen(shop.Location);

                const double max_radius = 20;
                const double min_radius = 3;
                const double min_zoom = 6;
                const double max_zoom = 16;
                const double zoom_base = 1.6;
                var radius = (int)NumericExtensions.Clamp(Math.Pow(zoom_base, NumericExtensions.Clamp(zoom, min_zoom, max_zoom) - 5), min_radius, max_radius);

                if (shop.PartOfMapSelections.Length > 0)
                {
                    canvas.DrawCircle(screen_x, screen_y, radius + 4, dark_paint);
                }
                canvas.DrawCircle(screen_x, screen_y, radius, shop_paint);
            }
        }
    }
}
