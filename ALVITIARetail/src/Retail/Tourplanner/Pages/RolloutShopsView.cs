/*
 * Shows the rollout's shops in one data grid, with two buttons in a fixed-height row below it. The
 * columns control map visibility, tour assignment, the planning lock and confirmation status. They
 * also show the algorithm's day and order and plain shop data. Edits made in cells or popups go
 * through RolloutShop's setters. Tour and shop dialogs, the import window and the density display
 * are reached through the parent's RolloutView. RebuildGrid rebinds the grid to the rollout's shop
 * collection, while UpdateGrid refreshes the rows already bound.
 */
using ALVITIA.AppFramework;
using ALVITIA.Barcode;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Network;
using ALVITIA.Retail.Backend;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Skia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    /// <summary>
    /// A two-row, three-column grid layout: the data grid spans the whole first row, and the two
    /// buttons sit in the first two columns of the second row.
    /// </summary>
    public sealed class RolloutShopsView : RolloutBaseView
    {
        /// <summary>
        /// Used only to reach RolloutView, which opens the tour and shop dialogs, owns the import
        /// dialog and provides LeftView for the density display.
        /// </summary>
        readonly RolloutRightView _parent;
        /// <summary>
        /// The only data grid in this view. Its rows are RolloutShop objects from
        /// context.Rollout.Shops.
        /// </summary>
        readonly DataGridControl _datagrid;

        /// <summary>
        /// The same context is passed to the base class. The tour popup's update command also
        /// captures it, so every search reads the tour list as it is at that moment.
        /// </summary>
        public RolloutShopsView(IWindowContext window_context, RolloutRightView parent, TourplannerContext context) : base(window_context, context)
        {
            _parent = parent;

            Padding = 5;
            RowSpacing = 5;

            // Row 0 takes all remaining height for the grid; row 1 is fixed at 24 units for the
            // buttons.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(24, GridUnitType.Absolute) });

            // The two 150-unit columns hold the buttons and the star column absorbs the remaining
            // width. The grid spans all three.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150, GridUnitType.Absolute) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150, GridUnitType.Absolute) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            _datagrid = new DataGridControl(window_context)
            {
                Margin = 0,
            };
            SetRow(_datagrid, 0);
            SetColumn(_datagrid, 0);
            SetColumnSpan(_datagrid, 3);
            Children.Add(_datagrid);

            // Visibility checkbox. Load turns IsSelected into "1" or "0"; Store sets IsSelected
            // true only for exactly "1", so any other string hides the shop. The SetAll filter
            // offers switching every shop on or off at once.
            _datagrid.Columns.Add(new DataGridCheckboxColumn
            {
                Header = new[] { "Sichtbar" },
                Filter = new[] { new DataGridFilterDefinition { Type = DataGridFilterType.SetAll, TextItemSetAllTrue = "Shops auf der Karte anzeigen", TextItemSetAllFalse = "Shops nicht auf der Karte anzeigen" } },
                Footer = new[] { new DataGridFooterDefinition { Type = DataGridFooterType.VisibleTotal, Format = "{0} / {1}" } },

                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop>
                {
                    Load = (o) => o.IsSelected ? "1" : "0",
                    Store = (o, v) => o.IsSelected = v == "1",
                },

                FontIconCheckboxTrue = AssetsSyvonex.FONT_ICON_VISIBILITY_CHECKBOX,
                FontIconCheckboxFalse = AssetsSyvonex.FONT_ICON_VISIBILITY_OFF_CHECKBOX,
                Width = 55,
            });

            // The edit icon appears only when the shop has a starting point; a null image leaves
            // the cell blank. A command that opens the dialog for the shop's tour is built for
            // every row either way.
            _datagrid.Columns.Add(new DataGridImageColumn
            {
                Header = new[] { "Tour", "Name der Tour" },
                Filter = new[] { new DataGridFilterDefinition { Type = DataGridFilterType.SearchViaDialog } },

                PropertyImage = new DataGridPropertyAccess<ImageResource, RolloutShop> { Load = (o) => o.GetStartingpoint() == null ? null : AssetsForms.IMAGE_APPLICATION_FORM_EDIT },
                PropertyCommand = new DataGridPropertyAccess<Command, RolloutShop> { Load = (o) => new Command(() => _parent.RolloutView.OpenTourDialog(o.GetTour())) },
                UseOriginalSize = true,
                Width = 28,
            });

            // Shows the tour title. The cell is tinted with the starting point's map color, or
            // Color.Default when the shop has no starting point.
            _datagrid.Columns.Add(new DataGridPopupColumn
            {
                Header = new[] { "Tour", "Name der Tour" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutShop> { Load = (o) => o.GetTourTitle().Text },
                PropertyBackgroundColor = new DataGridReadonlyPropertyAccess<Color, RolloutShop>
                {
                    Load = (o) => o.GetStartingpoint()?.GetMapColor() ?? Color.Default,
                },
                Footer = new[] { new DataGridFooterDefinition { Type = DataGridFooterType.TotalRows, Format = "{0} Touren" } },
                Width = 120,

                HeaderTooltipText = "Zu welcher Tour gehört dieser Shop?",

                PropertyPopupControl = new DataGridSelectControl.Factory((config) =>
                {
                    // Runs with the text typed into the popup and replaces the popup's list with
                    // at most 20 matching tours.
                    config.UpdateCommand = new Command<DataGridPopupUpdateEventArgs>((e) =>
                    {
                        var source = context.Rollout.Tours.EnumerateRaw();

                        Log.Debug("filter by: " + e.Text);
                        // Splits the text on space, comma, period and semicolon and drops empty
                        // pieces. For example, "nord, 3" gives ["nord", "3"], and a text made only
                        // of separators gives no words, so every tour is offered.
                        var words = e.Text.Split(new[] { ' ', ',', '.', ';' }, StringSplitOptions.RemoveEmptyEntries);
                        IEnumerable<RolloutTour> filtered;
                        if (words.Length > 0)
                        {
                            // A tour matches only if every word occurs somewhere in its title,
                            // ignoring case under the invariant culture. For example, "nord 3"
                            // matches "Tour Nord 3".
                            var filtered_with = source.Where(o => words.All(word => o.Title.IndexOf(word, StringComparison.InvariantCultureIgnoreCase) != -1));
                            // Orders the matches: those whose title starts with one of the words
                            // come first, followed by the matches selected by words.None over the
                            // same prefix test. This StartsWith overload is case-sensitive, so
                            // "nord" does not move "Nord 3" to the front although it still
                            // matches. Within each group, the raw tour order is kept.
                            filtered = filtered_with.Where(o => words.Any(word => o.Title.StartsWith(word))).Concat(filtered_with.Where(o => words.None(word => o.Title.StartsWith(word))));
                        }
                        else
                        {
                            filtered = source;
                        }
                        // The cap is applied after ordering, so prefix matches fill the 20 slots
                        // first.
                        filtered = filtered.Take(20);
                        // Each tour is wrapped in a GridModelTour, which the popup's single column
                        // and the select command both expect.
                        config.Grid.SetDataSource(filtered.Select(t => new GridModelTour(window_context, t)));
                    });

                    // The popup list has one unlabeled, unfiltered, read-only column that shows
                    // each tour's title.
                    config.Grid.Columns.Add(new DataGridTextColumn
                    {
                        Header = Array.Empty<string>(),
                        Filter = Array.Empty<DataGridFilterDefinition>(),

                        PropertyValue = new DataGridPropertyAccess<string, GridModelTour> { Load = (o) => o.GetTitle() },

                        IsReadonly = true,
                        Width = 345,
                    });

                    // Acts only when the edited row is a RolloutShop and the chosen item is a
                    // GridModelTour; any other pair is ignored.
                    config.SelectCommand = new Command<(object Source, object SelectedValue)>((tuple) =>
                    {
                        if (tuple.Source is RolloutShop source)
                        {
                            if (tuple.SelectedValue is GridModelTour model)
                            {
                                // Assigns the shop to the chosen tour with
                                // TourplannerStartingpointIdentifier.Invalid as the starting point
                                // and marks it HARDCODED. The update callback handed back may be
                                // null, so it is invoked only when present.
                                source.SetShopAssignment(model.GetId(), TourplannerStartingpointIdentifier.Invalid, AssignmentSource.HARDCODED, out var update);
                                update?.Invoke();
                            }
                        }
                    });
                }),
            });

            // Lock checkbox. Load has three states: a null lock becomes "", true becomes "1" and
            // false becomes "0". Store locks only for "1" and unlocks for anything else.
            _datagrid.Columns.Add(new DataGridCheckboxColumn
            {
                Header = new[] { "Tour", "Sperre" },
                Filter = new[] { new DataGridFilterDefinition { Type = DataGridFilterType.SetAll, TextItemSetAllTrue = "Sperren der Tourenplanung", TextItemSetAllFalse = "Auflösen der Sperre der Tourenplanung" } },
                Footer = new[] { new DataGridFooterDefinition { Type = DataGridFooterType.VisibleTotal, Format = "{0} / {1}" } },

                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop>
                {
                    Load = (o) =>
                    {
                        var value = o.GetIsHardcodedNullable();
                        if (value.HasValue)
                            return value.Value ? "1" : "0";
                        return "";
                    },
                    Store = (o, v) => o.SetIsHardcoded(v == "1", out var update),
                },

                HeaderTooltipText = "Wenn eine Zuordnung gesperrt ist, \ndann wird sie nicht mehr von der 'Automatischen Planung' verändert.",

                FontIconCheckboxTrue = AssetsSyvonex.FONT_ICON_LOCK_CHECKBOX,
                FontIconCheckboxFalse = AssetsSyvonex.FONT_ICON_LOCK_OPEN_CHECKBOX,
                Width = 50,
            });

            // Shows the confirmation status title. The footer is given a separate per-row "1"/"0"
            // from IsConfirmationStatusAccepted instead of the displayed title.
            _datagrid.Columns.Add(new DataGridPopupColumn
            {
                Header = new[] { "Tour", "Auftrag" },
                PropertyValue = new DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.GetConfirmationStatus().ToTitle() },

                Footer = new[] { new DataGridFooterDefinition { Type = DataGridFooterType.TotalRows, Format = "{0} Bestätigt" } },
                PropertyValueForFooter = new DataGridReadonlyPropertyAccess<string, RolloutShop> { Load = (o) => o.IsConfirmationStatusAccepted() ? "1" : "0" },

                HeaderTooltipText = "Hat der Merchandiser den Auftrag bestätigt?",

                Width = 85,

                PropertyPopupControl = new DataGridSelectControl.Factory((config) =>
                {
                    // Ignores the typed text and always lists every entry of
                    // ConfirmationStatusExtensions.Titles.
                    config.UpdateCommand = new Command<DataGridPopupUpdateEventArgs>((e) =>
                    {
                        config.Grid.SetDataSource(ConfirmationStatusExtensions.Titles);
                    });

                    // Popup rows are KeyValuePair<ConfirmationStatus, string> items; only the
                    // string is shown.
                    config.Grid.Columns.Add(new DataGridTextColumn
                    {
                        Header = Array.Empty<string>(),
                        Filter = Array.Empty<DataGridFilterDefinition>(),

                        PropertyValue = new DataGridPropertyAccess<string, KeyValuePair<ConfirmationStatus, string>> { Load = (o) => o.Value },

                        IsReadonly = true,
                        Width = 200,
                    });

                    // Stores the Key of the chosen pair, and only for a RolloutShop row.
                    config.SelectCommand = new Command<(object Source, object SelectedValue)>((tuple) =>
                    {
                        if (tuple.Source is RolloutShop source)
                        {
                            if (tuple.SelectedValue is KeyValuePair<ConfirmationStatus, string> selected)
                            {
                                source.SetConfirmationStatus(selected.Key);
                            }
                        }
                    });

                    // Fixes the popup height at 130 units.
                    config.HeightRequest = 130;
                }),
            });

            // Shows the algorithm's day number. While ResultDaynumber is null, the cell gets null
            // instead of a number.
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Anfahrt", "Tag" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => { var value = o.AlgorithmResult.ResultDaynumber; return value == null ? null : value.Value.ToString(); } },

                HeaderTooltipText = "Der Tag, an dem der Shop angefahren wird.",

                Width = 40,
                IsReadonly = true,
            });
            // Shows the shop's position within its tour from the algorithm result, using the same
            // null handling as the day column.
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Anfahrt", "Reihenf." },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => { var value = o.AlgorithmResult.ResultOrderInTour; return value == null ? null : value.Value.ToString(); } },

                HeaderTooltipText = "Reihenfolge bedeutet, dass der Shop der n-te Shop der Tour ist.",

                Width = 70,
                IsReadonly = true,
            });

            // Unlike the tour icon, this edit icon is shown for every shop, and its command opens
            // the shop dialog for that row.
            _datagrid.Columns.Add(new DataGridImageColumn
            {
                Header = new[] { "Shop", "DFD-ID" },
                Filter = new[] { new DataGridFilterDefinition { Type = DataGridFilterType.SearchViaDialog } },

                PropertyImage = new DataGridPropertyAccess<ImageResource, RolloutShop> { Load = (o) => AssetsForms.IMAGE_APPLICATION_FORM_EDIT },
                PropertyCommand = new DataGridPropertyAccess<Command, RolloutShop> { Load = (o) => new Command(() => _parent.RolloutView.OpenShopDialog(o)) },
                UseOriginalSize = true,
                Width = 28,
            });
            // The footer counts rows with the "{0} Shops" format.
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Shop", "DFD-ID" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.shop_ext_id1 },

                Footer = new[] { new DataGridFooterDefinition { Type = DataGridFooterType.TotalRows, Format = "{0} Shops" } },

                Width = 50,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Shop", "PLZ" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.shop_addr_zip },

                Width = 70,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Shop", "Name" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.shop_name },

                Width = 100,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Shop", "Account" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.shop_account },

                Width = 100,
                IsReadonly = true,
            });
            // Shows the ToString() text of shop_is_sis.
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Shop", "SIS?" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.shop_is_sis.ToString() },

                Width = 50,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Shop", "Prio" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.shop_prio.ToString() },

                Width = 50,
                IsReadonly = true,
            });
            // Shows shop_prio_effective next to the raw shop_prio from the previous column.
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Shop", "Prio (eff)" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.shop_prio_effective.ToString() },

                Width = 70,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Shop", "PLZ" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.shop_addr_zip },

                Width = 70,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Shop", "Stadt" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.shop_addr_city },

                Width = 50,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Shop", "Straße" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.shop_addr_street },

                Width = 50,
                IsReadonly = true,
            });
            // Shows the ToString() text of WorktimePlanned.
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Shop", "Arbeitszeit" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.WorktimePlanned.ToString() },

                Width = 80,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Team (Vorgabe)" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.OperationTeamsAsString.ToString() },

                Width = 120,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new[] { "Teilbereiche" },
                PropertyValue = new ALVITIA.Forms.DataGridPropertyAccess<String, RolloutShop> { Load = (o) => o.OperationSubtitlesAsString.ToString() },

                Width = 500,
                IsReadonly = true,
            });

            // The click handler passes the async task to Forget and does not await it, so the
            // click returns at once.
            var button_import_assignments = new TextButton(_window_context)
            {
                Text = "Import Zuordnungen",
                ClickedCommand = new Command(() => _onButtonImportAssignmentsAsync().Forget())
            };
            // Row 1, column 0: the first fixed-width button slot.
            SetRow(button_import_assignments, 1);
            SetColumn(button_import_assignments, 0);
            Children.Add(button_import_assignments);

            // Fills the second fixed-width button slot.
            var button_show_density = new TextButton(_window_context)
            {
                Text = "Dichte anzeigen",
                ClickedCommand = new Command(() => _onButtonShowDensity())
            };
            SetRow(button_show_density, 1);
            SetColumn(button_show_density, 1);
            Children.Add(button_show_density);

            // Binds the grid once all columns are defined, using the shop collection the rollout
            // holds at construction time.
            _datagrid.SetDataSource(context.Rollout.Shops);
        }

        /// <summary>
        /// Gets the desktop window allocated under the key "import_dialog" and navigates it with
        /// Replace to a new DesktopContentPage. The predicate accepts any
        /// AssignmentImportDialogView, so an existing one on the returned page is reused. Only if
        /// none is found is a new one created for RolloutView and set as the page content. Title,
        /// 1300×700 size and activation are then applied in both cases.
        /// </summary>
        async Task _onButtonImportAssignmentsAsync()
        {
            var window = this.ToElementModel().AllocateDesktopWindow("import_dialog");
            var current_page = (DesktopContentPage)await window.GetWindowContext().GetNavigation().NavigateToAsync(new DesktopContentPage(window.GetWindowContext()), NavigationFlags.Replace);
            if (!current_page.HasContent<AssignmentImportDialogView>(v => true, out var page))
            {
                page = new AssignmentImportDialogView(window.GetWindowContext(), _parent.RolloutView);
                current_page.SetContent(page);
            }
            window.SetTitle("Import Zuordnungen");
            window.SetSize(new Size(1300, 700));
            window.ActivateWindow();
        }

        /// <summary>
        /// Hands the density display to the left view of RolloutView; the grid itself is not
        /// changed.
        /// </summary>
        private void _onButtonShowDensity()
        {
            _parent.RolloutView.LeftView.ShowDensity();
        }

        /// <summary>
        /// Gives the grid context.Rollout.Shops again as its data source, whereas UpdateGrid keeps
        /// the source it already has.
        /// </summary>
        public void RebuildGrid()
        {
            _datagrid.SetDataSource(_context.Rollout.Shops);
        }

        /// <summary>
        /// Recomputes cell values first, then filters, so filters are applied to the fresh values,
        /// and only then redraws the rows.
        /// </summary>
        public void UpdateGrid()
        {
            _datagrid.Rows.UpdateValues();
            _datagrid.Rows.UpdateFilters();
            _datagrid.Rows.Refresh();
        }
    }
}
