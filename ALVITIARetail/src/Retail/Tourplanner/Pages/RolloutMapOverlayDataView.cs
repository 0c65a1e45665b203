/*
 * Draws the tour planner's data layer over the map, projecting every world coordinate to the
 * screen through the map control. It draws starting points first. With an algorithm result it then
 * draws routes, shops and priority radii; without one it draws plain shop markers. Map selections
 * come last. The overlay is painted into an offscreen Skia buffer and repainted only when the map
 * control's generation counter changes; otherwise the cached image is copied onto the canvas.
 */
using System;
using System.Linq;
using System.Collections.Immutable;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Skia;
using ALVITIA.Models;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Maps;
using ALVITIA.Retail.Tourplanner.Models;
using AlgorithmShopMode = ALVITIA.Models.ShopAssignmentMode;

namespace ALVITIA.Retail.Tourplanner.Pages
{
	public sealed class RolloutMapOverlayDataView : MapOverlayBaseControl
	{
		private readonly RolloutMapView _parent;
		private readonly TourplannerContext _context;
		private readonly MapControl _mapcontrol;
		private readonly PreloadData _global_data;
		private readonly SkiaOffscreenBuffer _offscreen_buffer;
		/// <summary>
		/// Generation of the map control that the offscreen buffer was last painted for.
		/// DrawWithSkia compares against it to decide whether to repaint.
		/// </summary>
		private Int64 _generation;
		/// <summary>
		/// When set, only tour days with this day number get routes, and their protection radii are
		/// drawn as well.
		/// </summary>
		public DayNumber? PreselectedDayNumber;


		public RolloutMapOverlayDataView(IWindowContext window_context, RolloutMapView parent, TourplannerContext context, MapControl mapcontrol, PreloadData global_data) : base(window_context)
		{
			_parent = parent;
			_context = context;
			_mapcontrol = mapcontrol;
			_global_data = global_data;
			_offscreen_buffer = new SkiaOffscreenBuffer(window_context.Wrapper);
		}

		public override void DrawWithSkia(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
		{
			this._offscreen_buffer.EnsureExists((int)(bounds.Width), (int)(bounds.Height));

			var offscreen_surface = this._offscreen_buffer.GetSurface();
			if(offscreen_surface == null) { return; }

			var offscreen_canvas = offscreen_surface.Canvas;
			var generation = this._mapcontrol.Generation;
			// Repaint only on a generation change, so context changes appear after the next one.
			// Clearing to transparent first stops markers from the previous state from remaining.
			if(generation != this._generation)
			{
				this._generation = generation;

				offscreen_canvas.Clear(DrawColors.Transparent);
				this._drawOverlay(offscreen_canvas, bounds);
			}

			offscreen_canvas.DrawToCanvas(canvas, new DrawPoint(0.0f, 0.0f));
		}

		/// <summary>
		/// The call order sets stacking: starting points lowest, then routes, shops and priority
		/// radii, and map selections on top.
		/// </summary>
		public void _drawOverlay(ICanvas canvas, DrawRect bounds)
		{
			var tourplan = this._context.Rollout.Startingpoints;
			var rollout = this._context.Rollout;
			var algorithm_result = this._context.AlgorithmResult;
			var map_selections = this._context.CurrentMapSelections;
			var zoom = this._mapcontrol.Zoom;

			// tourplan startingpoints
			if(tourplan != null)
			{
				this._drawOverlayTourplan(canvas, zoom, tourplan);
			}

			// algorithm result tourdays
			if(algorithm_result != null)
			{
				this._drawOverlayResultTourdays(canvas, zoom, algorithm_result);
				this._drawOverlayResultShops(canvas, zoom, algorithm_result, rollout);
				this._drawOverlayResultPrioRadii(canvas, zoom, algorithm_result);
			}
			else
			{
				this._drawOverlayStaticShops(canvas, zoom, rollout);
			}

			this._drawOverlayMapSelections(canvas, zoom, map_selections);
		}


		private void _drawOverlayMapSelections(ICanvas canvas, double zoom, ImmutableArray<MapSelection> map_selections)
		{
			foreach(var map_selection in map_selections)
			{
				// Each vertex gets a marker: a white disc of radius 6 with a black centre of
				// radius 2.
				foreach(var coord in map_selection.GetCoords())
				{
					var (x, y) = _mapcontrol.Projection.WorldToScreen(coord);
					int size = 6;
					canvas.DrawCircleFill(new DrawPoint(x, y), size, DrawColors.White);
					size = 4;
					canvas.DrawCircleFill(new DrawPoint(x, y), size, DrawColors.White);
					size = 2;
					canvas.DrawCircleFill(new DrawPoint(x, y), size, DrawColors.Black);
				}

				// fill
				var color = DrawColors.Black;
				bool fill = false;
				// Only finished selections are filled, and their stroke and fill share black at
				// alpha 60. Open selections are outlined in opaque black.
				if(map_selection.IsFinished == true)
				{
					color = color.WithAlpha(60);
					fill = true;
				}

				var path = new DrawPath();
				var first = true;
				foreach(var coord in map_selection.GetCoords())
				{
					var (x, y) = _mapcontrol.Projection.WorldToScreen(coord);
					if(first)
					{
						path.MoveTo(new DrawPoint(x, y));
					}
					else
					{
						path.LineTo(new DrawPoint(x, y));
					}
					first = false;
				}

				canvas.DrawPathStroke(path, color, 2.0f, true);

				if(fill)
				{
					canvas.DrawPathFill(path, color, true);
				}
			}
		}

		private void _drawOverlayStaticShops(ICanvas canvas, double zoom, Rollout rollout)
		{
			foreach(var rollout_shop in rollout.Shops)
			{
				if(rollout_shop.IsSelected == false) { continue; }

				var tour = rollout_shop.GetTour();
				// Shops without a tour are drawn in black, and the others in their tour's map
				// colour.
				var color = tour == null ? DrawColors.Black : SkiaExtensions.ToDrawColor(tour.GetMapColor());

				var (x, y) = _mapcontrol.Projection.WorldToScreen(rollout_shop.Location);
				// The size is 1.6 raised to (zoom − 5), with zoom clamped to 6..16 and the result
				// clamped to 3..20. Zoom 10 gives 1.6^5 ≈ 10.49, which truncates to 10. Zoom 6
				// gives 1.6, which is raised to 3.
				int size = (int)NumericExtensions.Clamp(Math.Pow(1.6, NumericExtensions.Clamp(zoom, 6.0, 16.0) - 5.0), 3.0, 20.0);
				// Shops in a map selection get a white disc 4 pixels wider, drawn first so it
				// shows as a halo behind the marker.
				if(rollout_shop.PartOfMapSelections.Length > 0)
				{
					canvas.DrawCircleFill(
						new DrawPoint(x, y),
						size + 4, DrawColors.White);
				}
				canvas.DrawCircleFill(new DrawPoint(x, y), size, color);
			}
		}

		private void _drawOverlayResultPrioRadii(ICanvas canvas, double zoom, AlgorithmResult algorithm_result)
		{
			var color = DrawColors.Red.WithAlpha(60);

			foreach(var tl_radius in algorithm_result.PrioTooLateRadii)
			{
				var (x1, y1) = _mapcontrol.Projection.WorldToScreen(tl_radius.Center);
				// The radius is turned into pixels by projecting the centre and a point that far
				// north of it, then measuring the screen distance. For example, (100,200) and
				// (100,160) give 40.
				var (x2, y2) = _mapcontrol.Projection.WorldToScreen(tl_radius.Center.GoNorth(tl_radius.Radius));

				var radius = Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));

				canvas.DrawCircleFill(new DrawPoint(x1, y1), (float)radius, color);
			}
		}

		private void _drawOverlayResultShops(ICanvas canvas, double zoom, AlgorithmResult algorithm_result, Rollout rollout)
		{
			foreach(var rollout_shop in rollout.Shops)
			{
				if(rollout_shop.IsSelected == false) { continue; }

				var shop_assignment = rollout_shop.GetShopAssignment();
				// Selected shops without a tour are drawn as black squares with sides twice the
				// marker size, and they skip the tour colouring below.
				if(shop_assignment.HasTour == false)
				{
					var (ux, uy) = _mapcontrol.Projection.WorldToScreen(rollout_shop.Location);
					int usize = (int)NumericExtensions.Clamp(Math.Pow(1.6, NumericExtensions.Clamp(zoom, 6.0, 16.0) - 5.0), 3.0, 20.0);
					if(rollout_shop.PartOfMapSelections.Length > 0)
					{
						canvas.DrawCircleFill(
							new DrawPoint(ux, uy),
							usize + 4, DrawColors.White);
					}
					canvas.DrawRectFill(DrawRect.Create(ux - usize, uy - usize, usize * 2, usize * 2), DrawColors.Black);
					continue;
				}

				var color = (DrawColor)(shop_assignment.Tour.GetMapColor());

				var (x, y) = _mapcontrol.Projection.WorldToScreen(rollout_shop.Location);
				int size = (int)NumericExtensions.Clamp(Math.Pow(1.6, NumericExtensions.Clamp(zoom, 6.0, 16.0) - 5.0), 3.0, 20.0);
				if(rollout_shop.PartOfMapSelections.Length > 0)
				{
					canvas.DrawCircleFill(
						new DrawPoint(x, y),
						size + 4, DrawColors.White);
				}

				switch(shop_assignment.Mode)
				{
					// Locked assignments appear as rounded squares whose corner radius is 20% of
					// the size. Every other mode is drawn as a circle.
					case AlgorithmShopMode.Locked:
					{
						canvas.DrawRoundRectFill(DrawRect.Create(x - size, y - size, size * 2, size * 2), new DrawSize(size * 0.2f, size * 0.2f), color);

						break;
					}
					default:
					{
						canvas.DrawCircleFill(new DrawPoint(x, y), size, color);

						break;
					}
				}
			}
		}

		private void _drawOverlayResultTourdays(ICanvas canvas, double zoom, AlgorithmResult algorithm_result)
		{
			foreach(var algorithm_tourday in algorithm_result.TourDays)
			{
				// A tour day is skipped when it is null, when its tour is unknown or unselected,
				// or when the tour's team exists and is unselected. A tour without a team passes.
				if(algorithm_tourday == null) { continue; }
				var tour = this._context.Rollout.Tours.GetTourById(algorithm_tourday.TourId);
				if(tour == null) { continue; }
				if(tour.IsSelected == false) { continue; }

				var tour_team = tour.Team;
				if(tour_team != null)
				{
					if(tour_team.IsSelected == false)
					{
						continue;
					}
				}

				if(this.PreselectedDayNumber.HasValue && algorithm_tourday.DayNumber != PreselectedDayNumber.Value) { continue; }
				var route = algorithm_tourday.Route;
				if(route == null) { continue; }

				// Protection radii appear only while a single day is preselected, drawn in the
				// tour colour at alpha 60.
				if(this.PreselectedDayNumber.HasValue)
				{
					var color3 = SkiaExtensions.ToDrawColor(tour.GetMapColor()).WithAlpha(60);
					foreach(var protection_radius in algorithm_tourday.ProtectionRadii)
					{
						var (x1, y1) = _mapcontrol.Projection.WorldToScreen(protection_radius.Center);
						var (x2, y2) = _mapcontrol.Projection.WorldToScreen(protection_radius.Center.GoNorth(protection_radius.Radius));

						var radius = Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));

						canvas.DrawCircleFill(new DrawPoint(x1, y1), (float)radius, color3);
					}
				}

				if(route.Steps.IsDefaultOrEmpty) { continue; }

				var color2 = SkiaExtensions.ToDrawColor(tour.GetMapColor());
				var path = new DrawPath();
				// The line starts at the first step's start location and then passes through every
				// step's stop location in order.
				var (x_1, y_1) = _mapcontrol.Projection.WorldToScreen(route.Steps.FirstOrDefault().StartLocation);
				path.MoveTo(new DrawPoint(x_1, y_1));
				foreach(var step in route.Steps)
				{
					var (x_2, y_2) = _mapcontrol.Projection.WorldToScreen(step.StopLocation);
					path.LineTo(new DrawPoint(x_2, y_2));
				}
				canvas.DrawPathStroke(path, color2, 2.0f, true);
			}
		}

		private void _drawOverlayTourplan(ICanvas canvas, double zoom, StartingpointCollection tourplan)
		{
			foreach(var startingpoint in tourplan.EnumerateRaw())
			{
				var location = startingpoint.HomeLocation;
				if(location.IsNull() == true) { continue; }

				var color = SkiaExtensions.ToDrawColor(startingpoint.GetMapColor());
				var (x, y) = _mapcontrol.Projection.WorldToScreen(location);
				// Starting points use the same curve, clamped to 4..30, plus 4. Zoom 12 gives
				// 1.6^7 ≈ 26.8, so 26 + 4 = 30.
				var size = (int)(NumericExtensions.Clamp(Math.Pow(1.6, NumericExtensions.Clamp(zoom, 6.0, 16.0) - 5.0), 4.0, 30.0)) + 4;
				// Three concentric discs at 100%, 70% and 40% of the size form a coloured ring
				// around a coloured dot.
				canvas.DrawCircleFill(new DrawPoint(x, y), size * 1.0f, color);
				canvas.DrawCircleFill(new DrawPoint(x, y), size * 0.7f, DrawColors.White);
				canvas.DrawCircleFill(new DrawPoint(x, y), size * 0.4f, color);
			}
		}
	}
}
