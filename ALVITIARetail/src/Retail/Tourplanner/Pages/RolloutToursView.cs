/*
 * Shows the tours of a rollout in an editable data grid, with a button below it to add a new tour,
 * and serves as content for a desktop tab. The constructor lays out a two-row grid, adds columns
 * that read and write each tour through a GridModelTour wrapper, and then fills the grid once.
 * RebuildGrid replaces the whole data source from the rollout's tours, while UpdateGrid keeps the
 * existing rows and only re-reads their values and filters. Adding a tour never touches the grid
 * directly; it only sends rollout events. Every time the tab is shown, the grid is rebuilt from
 * current data.
 */
using System;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    /// <summary>
    /// Uses _context and _window_context, which are not declared in this class and come from
    /// RolloutBaseView. _context.Rollout is the shared rollout that this view reads from and adds
    /// tours to.
    /// </summary>
    public sealed class RolloutToursView : RolloutBaseView, IDesktopTabContentControl
    {

        /// <summary>
        /// Set once in the constructor and readonly, so the view stays bound to the parent it was
        /// created with.
        /// </summary>
        private readonly RolloutRightView _parent;

        /// <summary>
        /// Holds one GridModelTour row per tour of the rollout; it must exist before RebuildGrid is
        /// called at the end of the constructor.
        /// </summary>
        private readonly DataGridControl _datagrid;

        /// <summary>
        /// The columns fall into three groups. Visibility and lock are checkbox columns whose
        /// filter offers set-all items, and setting all locks asks for confirmation first. Name,
        /// both merchandiser kinds and team are text columns that write back through setters on the
        /// row model. The three result columns are read-only; their cells show display strings,
        /// while their footers sum (shops, kilometres) or average (days) the raw values taken from
        /// PropertyValueForFooter.
        /// </summary>
        public RolloutToursView(IWindowContext window_context, RolloutRightView parent, TourplannerContext context)
        : base(window_context, context)
        {

            //
            // View.
            //

            _parent = parent;

            // The padding and the row spacing of 5 keep a gap around the grid and between the grid
            // and the button row.
            Padding       = 5;
            RowSpacing    = 5;

            // Row 0 takes all the remaining height for the data grid, and row 1 is a fixed 24
            // units high for the button.
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1,  GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24, GridUnitType.Absolute) });

            // Column 0 is a fixed 150 wide and holds only the button, while column 1 takes the
            // rest of the width. The data grid spans both columns.
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(150, GridUnitType.Absolute) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1,   GridUnitType.Star)     });
            

            // A right click on the grid builds a context menu argument and hands it to
            // _handleRightClick.
            _datagrid = new DataGridControl(window_context) {
                Margin = 0,
                CommandRightClick = new Command<DataGridContextMenuEventArgs>((e) => { _handleRightClick(e); })
            };
            // Placed in row 0 with a column span of 2, so the data grid fills the full width above
            // the button row.
            Grid.SetRow(_datagrid, 0);
            Grid.SetColumn(_datagrid, 0);
            Grid.SetColumnSpan(_datagrid, 2);
            Children.Add(_datagrid);

            //- - Visibility
            _datagrid.Columns.Add(
                new DataGridCheckboxColumn() {
                    Header   = new[]{ "Sichtbar" },
                    Filter   = new[]{ new DataGridFilterDefinition() { Type = DataGridFilterType.PropertynameAndValue, TextItemSetAllTrue = "Touren auf der Karte anzeigen", TextItemSetAllFalse = "Touren nicht auf der Karte anzeigen" } },
                    Footer   = new[]{ new DataGridFooterDefinition() { Type = DataGridFooterType.VisibleItems,         Format = "{0} / {1}"                                                                                         } },
                    PropertyValue = new DataGridPropertyAccess<string, GridModelTour>() {
                        Load  = (o) =>        o.GetIsSelected(),
                        Store = (o, v) => { o.SetIsSelected(v);  } },
                    FontIconCheckboxTrue  = AssetsSyvonex.FONT_ICON_VISIBILITY_CHECKBOX,
                    FontIconCheckboxFalse = AssetsSyvonex.FONT_ICON_VISIBILITY_OFF_CHECKBOX,
                    Width = 55
                }
            );


            //- - Name
            _datagrid.Columns.Add(
                new DataGridTextColumn() {
                    Header = new[] { "Daten zur Tour", "Tour-Name" },
                    Footer = new[]{ new DataGridFooterDefinition() { Type = DataGridFooterType.VisibleRowsCount, Format = "{0} Tour-Namen"  } },
                    PropertyValue = new DataGridPropertyAccess<string, GridModelTour>() {
                        Load  = (o) =>        o.GetTitle(),
                        Store = (o, v) => { o.SetTitle(v);  } },
                    PropertyBackgroundColor = new DataGridReadonlyPropertyAccess<Color, GridModelTour>() { Load = (o) => { return o.GetMapColor();  } }, 
                    HeaderTooltipText = "Name der Tour",
                    Width = 100
                }
            );

            //- - MerchandiserCandidate
            _datagrid.Columns.Add(
                new DataGridTextColumn() {
                    Header = new[] { "Daten zur Tour", "Merchandiser (Kandidat)" },
                    Footer = new[]{ new DataGridFooterDefinition() { Type = DataGridFooterType.VisibleRowsCount, Format = "{0} Benutzer"} },
                    PropertyValue = new DataGridPropertyAccess<string, GridModelTour>() {
                        Load  = (o) =>        o.GetUserName(TourplannerTourUserKind.Candidate),
                        Store = (o, v) => { o.SetUserNameFromGrid(v, TourplannerTourUserKind.Candidate);  } },
                    PropertyValueForDisplay = new DataGridReadonlyPropertyAccess<string, GridModelTour>() { Load = (o) => { return o.GetUserName(TourplannerTourUserKind.Candidate); } },
                    HeaderTooltipText = "Der Merchandiser, der die Tour voraussichtlich fahren wird (Kandidat)",
                    Width = 150
                }
            );

            //- - MerchandiserFinal
            _datagrid.Columns.Add(
                new DataGridTextColumn() {
                    Header = new[] { "Daten zur Tour", "Merchandiser (Final)" },
                    Footer = new[]{ new DataGridFooterDefinition() { Type = DataGridFooterType.VisibleRowsCount, Format = "{0} Benutzer"} },
                    PropertyValue = new DataGridPropertyAccess<string, GridModelTour>() {
                        Load  = (o) =>        o.GetUserName(TourplannerTourUserKind.Final),
                        Store = (o, v) => { o.SetUserNameFromGrid(v, TourplannerTourUserKind.Final);  } },
                    PropertyValueForDisplay = new DataGridReadonlyPropertyAccess<string, GridModelTour>() { Load = (o) => { return o.GetUserName(TourplannerTourUserKind.Final); } },
                    HeaderTooltipText = "Der Merchandiser, der die Tour tatsächlich fahren wird",
                    Width = 150
                }
            );

            //- - Teamnummer
            _datagrid.Columns.Add(
                new DataGridTextColumn() {
                    Header = new[] { "Daten zur Tour", "Team" },
                    Footer = new[]{ new DataGridFooterDefinition() { Type = DataGridFooterType.VisibleRowsCount, Format = "{0} Teams"  } },
                    PropertyValue = new DataGridPropertyAccess<string, GridModelTour>() {
                        Load  = (o) =>        o.GetTeamNameAsString(),
                        Store = (o, v) => { o.SetTeamNameAsStringFromGrid(v);  }
                    },
                    PropertyValueForDisplay = new DataGridReadonlyPropertyAccess<string,GridModelTour>() { Load = (o) => { return o.GetTeamNameAsString(); } },
                    Width = 60
                }
            );

            //- - Lock
            _datagrid.Columns.Add(
                new DataGridCheckboxColumn() {
                    Header     = new[]{ "Daten zur Tour", "Sperre" },
                    Filter     = new[]{ new DataGridFilterDefinition() { Type = DataGridFilterType.PropertynameAndValue, TextItemSetAllTrue = "Alle Touren sperren", TextItemSetAllFalse = "Keine Touren sperren", TextConfirmSetAllTrue = "Wollen Sie wirklich alle Touren sperren?", TextConfirmSetAllFalse = "Wollen Sie wirklich die Sperrung von allen Touren entfernen?"} },
                    Footer     = new[]{ new DataGridFooterDefinition() { Type = DataGridFooterType.VisibleItems,         Format     = "{0} / {1}"                                                                                         } },
                    PropertyValue = new DataGridPropertyAccess<string, GridModelTour>() {
                        Load  = (o) =>        o.GetIsLocked(),
                        Store = (o, v) => { o.SetIsLocked(v);  }
                    },
                    FontIconCheckboxTrue  = AssetsSyvonex.FONT_ICON_LOCK_CHECKBOX,
                    FontIconCheckboxFalse = AssetsSyvonex.FONT_ICON_LOCK_OPEN_CHECKBOX,
                    HeaderTooltipText     = "Wenn die Tour gesperrt ist, \ndann wird sie nicht mehr von der 'Automatischen Planung' verändert.",
                    Width = 50
                }
            );

            //- - Shops
            _datagrid.Columns.Add(
                new DataGridTextColumn() {
                    Header     = new[]{ "Ergebnis", "Shops" },
                    Footer     = new[]{ new DataGridFooterDefinition() { Type = DataGridFooterType.Sum,         Format     = "{0}"                                                                                         } },
                    PropertyValue = new DataGridPropertyAccess<string, GridModelTour>() {
                        Load  = (o) =>        o.GetResultShopCountForDisplay()
                    },
                    PropertyValueForFooter = new DataGridReadonlyPropertyAccess<string, GridModelTour>() { Load = (o) => { return o.GetResultShopCount(); } },
                    Width = 80,
                    IsReadonly = true
                }
            );

            //- - Kilometer
            _datagrid.Columns.Add(
                new DataGridTextColumn() {
                    Header     = new[]{ "Ergebnis", "Strecke" },
                    Footer     = new[]{ new DataGridFooterDefinition() { Type = DataGridFooterType.Sum,         Format     = "{0} km"                                                                                         } },
                    PropertyValue = new DataGridPropertyAccess<string, GridModelTour>() {
                        Load  = (o) =>         o.GetResultKilometerForDisplay()
                    },
                    PropertyValueForFooter = new DataGridReadonlyPropertyAccess<string, GridModelTour>() { Load = (o) => { return o.GetResultKilometer(); } },
                    Width = 100,
                    IsReadonly = true
                }
            );

            //- - Days
            _datagrid.Columns.Add(
                new DataGridTextColumn() {
                    Header     = new[]{ "Ergebnis", "fertig nach" },
                    Footer     = new[]{ new DataGridFooterDefinition() { Type = DataGridFooterType.Average,         Format     = "{0:0.0} Tagen"                                                                                         } },
                    PropertyValue = new DataGridPropertyAccess<string, GridModelTour>() {
                        Load  = (o) =>         o.GetResultDayCountForDisplay()
                    },
                    PropertyValueForFooter = new DataGridReadonlyPropertyAccess<string, GridModelTour>() { Load = (o) => { return o.GetResultDayCount(); } },
                    Width = 80,
                    IsReadonly = true
                }
            );

            //
            // Insert entry.
            //
            var button = new TextButton(window_context) {
                Text = "Neue Tour",
                ClickedCommand = new Command(() => { _onButtonInsertEntry();  })
            };
            // The button sits in row 1, column 0, so it is 150 wide at the bottom left and column
            // 1 of that row stays empty.
            Grid.SetRow(button, 1);
            Grid.SetColumn(button, 0);
            Children.Add(button);



            //
            // Initialize.
            //
            RebuildGrid();

        }

        /// <summary>
        /// Creates a tour for the current rollout and appends it to the rollout's tour collection.
        /// The grid is not refreshed here; it is only refreshed by whatever receives the events
        /// sent below, or the next time RebuildGrid runs.
        /// </summary>
        private void _onButtonInsertEntry()
        {
            var model = RolloutTour.Create(_context.Rollout);
            // The tour is added before any event is sent, so every receiver of the events below
            // already finds it in Rollout.Tours.
            _context.Rollout.Tours.AddTour(model);

            // Asks for rebuilds of the tour grid, the starting-point grid, the team data and the
            // assignment data, and only then invalidates the map, so the map is redrawn last.
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_GRID_TOUR_REBUILD);
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_GRID_STARTINGPOINT_REBUILD);
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_DATA_TEAM_REBUILD);
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_DATA_ASSIGNMENT_REBUILD);
            _context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_INVALIDATE_MAP);
        }

        /// <summary>
        /// Sorts by title length first and then by title, so numbered names come out in numeric
        /// order. For example, "T10", "T2" and "T1" have lengths 3, 2 and 2, which gives "T1",
        /// "T2", "T10"; a plain string sort would give "T1", "T10", "T2". Each call wraps every
        /// tour in a new GridModelTour, so any state held in the old row wrappers is dropped.
        /// </summary>
        public void RebuildGrid()
        {
            _datagrid.SetDataSource(_context.Rollout.Tours.EnumerateRaw().OrderBy(t => t.Title.Length).ThenBy(t => t.Title).Select(o => new GridModelTour(_window_context, o)));
        }

        /// <summary>
        /// Keeps the current rows and row objects, unlike RebuildGrid. It reloads cell values
        /// first, then reapplies filters to those values, then redraws. Tours added to or removed
        /// from the rollout since the last rebuild are not picked up here.
        /// </summary>
        public void UpdateGrid()
        {
            _datagrid.Rows.UpdateValues();
            _datagrid.Rows.UpdateFilters();
            _datagrid.Rows.Refresh();
        }

        private void _handleRightClick(DataGridContextMenuEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilding each time the tab is shown brings in tours added and edits made while the tab
        /// was hidden, at the cost of new row wrappers on every switch.
        /// </summary>
        void IDesktopTabContentControl.SendTabShown(DesktopTabItem item, DesktopTabControl tabcontrol)
        {
            RebuildGrid();
        }

        void IDesktopTabContentControl.SendTabHidden(DesktopTabItem item, DesktopTabControl tabcontrol)
        {
        }
    }
}
