/*
 * Supplies the input layer of the rollout map: it draws nothing and reacts only to left
 * double-clicks and right-clicks. A double-click adds the clicked world point to the newest
 * unfinished map selection. A right-click converts the screen point to world coordinates and
 * builds a context menu. If the point lies inside one or more selections, the menu offers to
 * assign their shops or remove them. Otherwise it offers point information, a new starting point,
 * selection control and details for a nearby tour and shop. Every change to the shared
 * TourplannerContext is followed by rollout special events so other views refresh.
 */
using ALVITIA;
using ALVITIA.ApplicationStates;
using ALVITIA.Crypto;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Graphics;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.MoreLinq;
using ALVITIA.Network.Http;
using ALVITIA.Retail;
using ALVITIA.Retail.Tourplanner;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Algorithm.Rules;
using ALVITIA.Retail.Tourplanner.Algorithm.States;
using ALVITIA.Retail.Tourplanner.Maps;
using ALVITIA.Retail.Tourplanner.Models;
using ALVITIA.Retail.Tourplanner.Navigation;
using ALVITIA.Retail.Tourplanner.Pages;
using ALVITIA.Retail.Tourplanner.Prints;
using ALVITIA.Retail.Tourplanner.Views;
using ALVITIA.Standard;
using ALVITIA.Utility;
using ALVITIA.VisualElements;
using Newtonsoft.Json;
using NodaTime;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ALVITIA.Annotations;
using SkiaSharp;
using Plugin.ExternalMaps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Brush = Xamarin.Forms.Brush;
using Color = Xamarin.Forms.Color;
using ALVITIA.Skia;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    /// <summary>
    /// Every handler returns false and does nothing while no rollout is loaded or the rollout has
    /// no shops.
    /// </summary>
    public sealed class RolloutMapOverlayMenuView : MapOverlayBaseControl
    {
        /// <summary>
        /// Owning map view, used to reach the rollout view's tour and shop dialogs.
        /// </summary>
        readonly RolloutMapView _parent;
        readonly TourplannerContext _context;
        /// <summary>
        /// Supplies the projection for screen-to-world conversion and the current zoom level.
        /// </summary>
        readonly MapControl _mapcontrol;
        /// <summary>
        /// Passed on when a new starting point's home location is set.
        /// </summary>
        readonly PreloadData _global_data;

        /// <summary>
        /// Ground distance per screen pixel, keyed by integer zoom level 0 to 17; each entry is
        /// about half the one before. Used only to turn a 20-pixel click tolerance into metres.
        /// </summary>
        readonly IReadOnlyDictionary<int, Distance> _metersPerPixel = new Dictionary<int, Distance>
        {
            { 0, Distance.FromMeters(156412) },
            { 1, Distance.FromMeters(78206) },
            { 2, Distance.FromMeters(39103) },
            { 3, Distance.FromMeters(19551) },
            { 4, Distance.FromMeters(9776) },
            { 5, Distance.FromMeters(4888) },
            { 6, Distance.FromMeters(2444) },
            { 7, Distance.FromMeters(1222) },
            { 8, Distance.FromMeters(610) },
            { 9, Distance.FromMeters(305) },
            { 10, Distance.FromMeters(152) },
            { 11, Distance.FromMeters(76) },
            { 12, Distance.FromMeters(38) },
            { 13, Distance.FromMeters(19) },
            { 14, Distance.FromMeters(9) },
            { 15, Distance.FromMeters(4) },
            { 16, Distance.FromMeters(2) },
            { 17, Distance.FromMeters(1) }
        }.ToImmutableDictionary();

        public RolloutMapOverlayMenuView(IWindowContext window_context, RolloutMapView parent, TourplannerContext context, MapControl mapcontrol, PreloadData global_data) : base(window_context)
        {
            _parent = parent;
            _context = context;
            _mapcontrol = mapcontrol;
            _global_data = global_data;
        }

        /// <summary>
        /// Empty, like LayoutChildren below: the overlay paints nothing and hosts no children.
        /// </summary>
        public override void DrawWithSkia(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
        }

        /// <summary>
        /// Both overrides opt in unconditionally; the handlers themselves decide whether the click
        /// is used.
        /// </summary>
        protected override bool _canHandleMouseLeftDoubleClick()
        {
            return true;
        }

        protected override bool _canHandleMouseRightClick()
        {
            return true;
        }

        /// <summary>
        /// Returns false when there is nothing to extend, so the click can fall through to other
        /// handlers.
        /// </summary>
        protected override bool _handleMouseLeftDoubleClick(DrawPoint p)
        {
            if (_context.Rollout == null || _context.Rollout.ShopCount == 0)
                return false;
            // Only the most recently added selection can receive points; earlier ones are never
            // extended here.
            var map_selection = _context.CurrentMapSelections.LastOrDefault();
            if (map_selection == null)
                return false;
            // A finished selection is closed, so double-clicks stop adding points to it.
            if (map_selection.IsFinished)
                return false;
            try
            {
                // The projection expects a float tuple, so the DrawPoint doubles are narrowed
                // first.
                var c = _mapcontrol.Projection.ScreenToWorld(((float)p.X, (float)p.Y));
                map_selection.Add(c);
                // MAP_SELECTION_CHANGED reports the new point to listeners; COMMAND_INVALIDATE_MAP
                // triggers a redraw.
                _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.MAP_SELECTION_CHANGED);
                _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_INVALIDATE_MAP);
            }
            catch (Exception ex)
            {
                // A failure is logged and shown in a message box, but the click still counts as
                // handled.
                Log.Fatal(ex);
                Dialogs.OpenMessageBox(_window_context, $"{ex}");
            }
            return true;
        }

        protected override bool _handleMouseRightClick(DrawPoint p)
        {
            if (_context.Rollout == null || _context.Rollout.ShopCount == 0)
                return false;
            Log.Debug($"p: {p}");
            // The world coordinate is captured once, and every menu command built below carries
            // this same value.
            var coords = _mapcontrol.Projection.ScreenToWorld(((float)p.X, (float)p.Y));
            Log.Debug($"coords: {coords}");
            // If no context menu can be created, the click is left unhandled and no menu items are
            // built.
            if (!DesktopContextMenuContainer.CreateContextMenu(this, p, out var _menubox))
                return false;
            // Selections containing the click take priority; when any exist, the general map items
            // below are not offered.
            var map_selections = _context.CurrentMapSelections.Where(ms => ms.ContainsPoint(coords)).ToImmutableArray();
            if (map_selections.Length > 0)
            {
                // Shops from all hit selections are merged into one array, and "Shops zuweisen"
                // appears only if that array is non-empty.
                var shops = map_selections.SelectMany(ms => ms.GetShops()).ToImmutableArray();
                if (shops.Length > 0)
                {
                    _menubox.AddView(new DesktopMenuItemControl(_window_context, "Shops zuweisen", AssetsSyvonex.FONT_ICON_PERSON_MENUGREY)
                    {
                        ClickedCommand = new MapCommand(coords, shops, (c, s) => { OnMenuItem_HardcodeShopOpenDialog(c, s); })
                    });
                }
                // One remove item per hit selection; each lambda captures its own loop variable.
                foreach (var map_selection in map_selections)
                {
                    _menubox.AddView(new DesktopMenuItemControl(_window_context, $"{map_selection.Name} entfernen", AssetsSyvonex.FONT_ICON_DELETE_MENUGREY)
                    {
                        ClickedCommand = new MapCommand(coords, c => { OnMenuItem_CancelSelection(c, map_selection); })
                    });
                }
            }
            else
            {
                // Only selected shops are candidates. They are ranked by squared distance, and
                // only the closest one is then checked against its true distance.
                var nearest_shop = _context.Rollout.Shops.Where(s => s.IsSelected).MinBy(s => s.Location.SquareDistance(coords));
                if (nearest_shop != null)
                {
                    // A nearest shop more than 30 km away counts as no shop.
                    if ((nearest_shop.Location.Distance(coords)) > Distance.FromMeters(30000))
                        nearest_shop = null;
                }

                // Starting points use a much tighter 5 km radius than shops.
                var nearest_startingpoint = _context.Rollout.Startingpoints.EnumerateValid().MinBy(s => s.HomeLocation.SquareDistance(coords));
                if (nearest_startingpoint != null)
                {
                    if ((nearest_startingpoint.HomeLocation.Distance(coords)) > Distance.FromMeters(5000))
                        nearest_startingpoint = null;
                }

                // With no starting point nearby, the nearest shop's own starting point is used so
                // the tour section can still appear.
                if (nearest_startingpoint == null && nearest_shop != null)
                {
                    nearest_startingpoint = nearest_shop.GetStartingpoint();
                }

                // "Was ist hier?" and "Neuen Startpunkt" are always offered, even with no shop in
                // range.
                _menubox.AddView(new DesktopMenuItemControl(_window_context, "Was ist hier?", AssetsSyvonex.FONT_ICON_HELP_OUTLINE_MENUGREY)
                {
                    ClickedCommand = new MapCommand(coords, nearest_shop, OnMenuItem_WhatIsHere)
                });
                _menubox.AddView(new DesktopMenuItemControl(_window_context, "Neuen Startpunkt", AssetsSyvonex.FONT_ICON_ADD_CIRCLE_OUTLINE_MENUGREY)
                {
                    ClickedCommand = new MapCommand(coords, nearest_shop, OnMenuItem_AddStartingpoint)
                });
                // For each selection: a finished one gets only a remove item. An unfinished one
                // gets finish and cancel items, and cancelling removes it the same way. A
                // separator follows each selection's items.
                foreach (var map_selection in _context.CurrentMapSelections)
                {
                    if (map_selection.IsFinished)
                    {
                        _menubox.AddView(new DesktopMenuItemControl(_window_context, $"{map_selection.Name} entfernen", AssetsSyvonex.FONT_ICON_DELETE_MENUGREY)
                        {
                            ClickedCommand = new MapCommand(coords, c => { OnMenuItem_CancelSelection(c, map_selection); })
                        });
                    }
                    else
                    {
                        _menubox.AddView(new DesktopMenuItemControl(_window_context, $"{map_selection.Name} abschließen", AssetsSyvonex.FONT_ICON_LENS_MENUGREY)
                        {
                            ClickedCommand = new MapCommand(coords, c => { OnMenuItem_EndSelection(c, map_selection); })
                        });
                        _menubox.AddView(new DesktopMenuItemControl(_window_context, $"{map_selection.Name} abbrechen", AssetsSyvonex.FONT_ICON_CANCEL_MENUGREY)
                        {
                            ClickedCommand = new MapCommand(coords, c => { OnMenuItem_CancelSelection(c, map_selection); }),
                        });
                    }
                    _menubox.AddView(new DesktopMenuSeparatorControl());
                }
                // Starts a new selection at the clicked point, after the existing ones.
                _menubox.AddView(new DesktopMenuItemControl(_window_context, "Neue Auswahl beginnen", AssetsSyvonex.FONT_ICON_LENS_MENUGREY)
                {
                    ClickedCommand = new MapCommand(coords, nearest_shop, OnMenuItem_BeginSelection)
                });

                // The tour header row is tinted with the tour's map colour at 20 % opacity.
                if (nearest_startingpoint != null)
                {
                    var tourcolor = nearest_startingpoint.GetMapColor();
                    var color = tourcolor.MultiplyAlpha(0.2);
                    _menubox.AddView(new DesktopMenuSeparatorControl());
                    // Prefixes the item name with "Tour:" in place of "Tour".
                    _menubox.AddView(new DesktopMenuItemControl(_window_context, nearest_startingpoint.ItemName.ReplaceStart("Tour", "Tour:")) { BackgroundColor = color });
                    _menubox.AddView(new DesktopMenuItemControl(_window_context, "Details zur Tour", AssetsSyvonex.FONT_ICON_EDIT_MENUGREY)
                    {
                        ClickedCommand = new Command(() =>
                        {
                            // The tour is resolved when the item is clicked, not when the menu is
                            // built.
                            _parent.RolloutView.OpenTourDialog(nearest_startingpoint.GetTour());
                        })
                    });
                }

                if (nearest_shop != null)
                {
                    // Shop items need a much closer click than the 30 km search: 20 pixels at the
                    // current zoom. Example: zoom 12.7 truncates to 12, so 38 m × 20 = 760 m. A
                    // zoom missing from the table falls back to 1 m, giving 20 m.
                    if (nearest_shop.Location.Distance(coords) < _metersPerPixel.Get((int)_mapcontrol.Zoom, Distance.FromMeters(1)) * 20d)
                    {
                        // A shop without a tour, or one whose colour is Color.Default, is shown in
                        // black.
                        var tourcolor = nearest_shop.GetTour()?.GetMapColor() ?? Color.Default;
                        if (tourcolor.IsDefault)
                            tourcolor = Color.Black;
                        var color = tourcolor.MultiplyAlpha(0.2);
                        _menubox.AddView(new DesktopMenuSeparatorControl());
                        _menubox.AddView(new DesktopMenuItemControl(_window_context, $"Shop: DFD-ID {nearest_shop.shop_ext_id1} (PLZ: {nearest_shop.shop_addr_zip}) ({nearest_shop.shop_name})") { BackgroundColor = color });
                        _menubox.AddView(new DesktopMenuItemControl(_window_context, "Details zum Shop", AssetsSyvonex.FONT_ICON_EDIT_MENUGREY)
                        {
                            ClickedCommand = new Command(() =>
                            {
                                _parent.RolloutView.OpenShopDialog(nearest_shop);
                            })
                        });
                        // Black uses the stock grey person icon; any other colour gets a person
                        // icon in the tour colour.
                        _menubox.AddView(new DesktopMenuItemControl(_window_context, "Shop zuweisen", tourcolor == Color.Black ? AssetsSyvonex.FONT_ICON_PERSON_MENUGREY : new GoogleFontIcon("person", tourcolor))
                        {
                            ClickedCommand = new MapCommand(coords, nearest_shop, (c, s) => { OnMenuItem_HardcodeShopOpenDialog(c, s); })
                        });
                    }
                }
            }
            // Items are added first; Build must run before Open shows the menu.
            _menubox.Build();
            _menubox.Open();
            return true;
        }

        /// <summary>
        /// The selection list is immutable, so the property is reassigned with a new list
        /// containing the added selection. The new selection starts at c and receives further
        /// points through double-clicks.
        /// </summary>
        void OnMenuItem_BeginSelection(GeographicCoordinates c, ImmutableArray<RolloutShop> nearest_shops)
        {
            _context.CurrentMapSelections = _context.CurrentMapSelections.Add(new MapSelection(_context, c));
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.MAP_SELECTION_CHANGED);
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_INVALIDATE_MAP);
        }

        void OnMenuItem_EndSelection(GeographicCoordinates c, MapSelection map_selection)
        {
            // Marks the selection finished; the null-conditional call still lets the events fire
            // when no selection was given.
            map_selection?.End();
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.MAP_SELECTION_CHANGED);
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_INVALIDATE_MAP);
        }

        void OnMenuItem_CancelSelection(GeographicCoordinates c, MapSelection map_selection)
        {
            // Reassigns the property with a new list that lacks the selection; the same action
            // serves remove and cancel.
            _context.CurrentMapSelections = _context.CurrentMapSelections.Remove(map_selection);
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.MAP_SELECTION_CHANGED);
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_INVALIDATE_MAP);
        }

        void OnMenuItem_SelectTour(GeographicCoordinates c, ImmutableArray<RolloutShop> nearest_shops, RolloutStartingpoint nearest_tour)
        {
            _context.SelectTour(nearest_tour);
        }

        /// <summary>
        /// Builds a multi-line text: the coordinates, then, if a shop was passed, its density,
        /// name, postcode and city, and planned work time.
        /// </summary>
        void OnMenuItem_WhatIsHere(GeographicCoordinates c, ImmutableArray<RolloutShop> nearest_shops)
        {
            var text = "Koordinaten: " + c.ToDoublesString() + "\n";
            var nearest_shop = nearest_shops.FirstOrDefault();
            if (nearest_shop != null)
            {
                text += $"Dichte: {nearest_shop.Density}\n";
                text += "\n";
                text += "Shop:\n";
                text += nearest_shop.shop_name + "\n";
                text += nearest_shop.shop_addr_zip + " " + nearest_shop.shop_addr_city + "\n";
                text += "\n";
                text += $"Arbeitszeit: {nearest_shop.WorktimePlanned}\n";
                // Collects the operation ids linked to this shop through OperationShops, then
                // keeps matching operations and lists their subtitles comma-separated.
                var operation_shops = _context.Rollout.OperationShops.Where(os => os.shop_id == nearest_shop.shop_id).Select(os => os.operation_id).ToImmutableHashSet();
                var operations = _context.Rollout.Operations.Where(os => operation_shops.Contains(os.id)).ToArray();
                text += $"Teilbereiche: {string.Join(", ", operations.Select(o => o.Operation.operation_subtitle))}\n";
            }
            // The assembled text is used as the toast's title.
            Dialogs.OpenToastDialog(new ToastDialogParameters(_window_context) { Title = text });
        }

        void OnMenuItem_AddStartingpoint(GeographicCoordinates c, ImmutableArray<RolloutShop> nearest_shops)
        {
            _addStartingpoint(c, nearest_shops);
        }

        /// <summary>
        /// Opens the tour picker; the chosen tour is applied to the shops in its callback.
        /// </summary>
        void OnMenuItem_HardcodeShopOpenDialog(GeographicCoordinates c, ImmutableArray<RolloutShop> nearest_shops)
        {
            SelectTourDialog.Open(_window_context, _context, t =>
                OnMenuItem_HardcodeShop(c, nearest_shops, t));
        }

        void OnMenuItem_HardcodeShop(GeographicCoordinates c, ImmutableArray<RolloutShop> nearest_shops, RolloutTour tour)
        {
            var postEvent = new RolloutSpecialEventDelegate(Events.Empty);
            var assignmentEvent = new RolloutSpecialEventDelegate(Events.Empty);
            // A missing tour becomes id 0, which skips reassignment below, so the shops are only
            // marked hardcoded.
            var tourplannerTourId = (TourplannerTourIdentifier)(tour != null ? (long)tour.tour_id : 0L);
            foreach (var shop in nearest_shops)
            {
                // A shop already on the chosen tour keeps its assignment and is only hardcoded.
                if ((long)tourplannerTourId != 0L && shop.GetShopAssignment().TourId != tourplannerTourId)
                {
                    // The new assignment names the tour with starting point id 0, marked as a
                    // hardcoded source.
                    shop.SetShopAssignment(tourplannerTourId, (TourplannerStartingpointIdentifier)0L,
                        AssignmentSource.HARDCODED, out assignmentEvent);
                }

                // Each call overwrites postEvent, and each reassignment overwrites
                // assignmentEvent, so the delegates run afterwards are the ones from the latest
                // such calls.
                shop.SetIsHardcoded(true, out postEvent);
            }
            // The assignment's and the hardcoding's event delegates are run once each, after all
            // shops have been changed.
            assignmentEvent();
            postEvent();
        }

        RolloutStartingpoint _addStartingpoint(GeographicCoordinates c, ImmutableArray<RolloutShop> nearest_shops)
        {
            Log.Debug($"_addStartingpoint: c = {c}");
            RolloutStartingpoint rollout_starting_point = null;
            // The point is moved 500 m in a random direction before the starting point is placed,
            // so its home is near, not exactly at, the click.
            c = c.GoRandomDirection(Distance.FromMeters(500));
            Log.Debug($"_addStartingpoint: c2 = {c}");
            // The starting point is created for the rollout and located before being added to its
            // Startingpoints collection.
            rollout_starting_point = RolloutStartingpoint.Create(_context.Rollout);
            rollout_starting_point.SetHomeLocationFromUserInterface(c, true, _global_data);
            _context.Rollout.Startingpoints.AddStartingpoint(rollout_starting_point);

            // Besides redrawing, the tour and starting-point grids and the team and assignment
            // data are rebuilt, and rules are told that inputs changed.
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_INVALIDATE_MAP);
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_GRID_TOUR_REBUILD);
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_GRID_STARTINGPOINT_REBUILD);
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_DATA_TEAM_REBUILD);
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_DATA_ASSIGNMENT_REBUILD);
            Rule.SendRulesChanged();
            // Returns the new starting point; OnMenuItem_AddStartingpoint discards it.
            return rollout_starting_point;
        }

        void OnMenuItem_OpenShopDetails(GeographicCoordinates c, ImmutableArray<RolloutShop> nearest_shops)
        {
        }
    }
}
