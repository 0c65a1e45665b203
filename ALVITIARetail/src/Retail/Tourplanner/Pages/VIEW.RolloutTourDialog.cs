/*
 * Builds a dialog for editing which shops belong to a rollout tour, with one closable tab per
 * tour. TourDialogView owns the tab control, and AddTour wraps each tour in a TourDialogTabView,
 * which in turn hosts a TourDialogShopsView. The shops view keeps a working list of shops, shows
 * it read-only in a data grid, and mirrors it as text in a multiline editor with one shop_ext_id1
 * per line. Editing that text rebuilds the list from the rollout's shops and refreshes the grid.
 * Nothing reaches the shop assignments until a save button runs _save; save-and-close then runs
 * the tab view's CloseCommand.
 */
using Android.Content;
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Diagnostics;
using ALVITIA.Models;
using ALVITIA.Retail.Tourplanner.Algorithm;

using Stream = System.IO.Stream;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    /// <summary>
    /// Shop editor for a single tour: the grid shows the working list, the editor holds its IDs as
    /// text, and the two buttons write the list back to the rollout's shop assignments.
    /// </summary>
    public sealed class TourDialogShopsView : Xamarin.Forms.Grid
	{
		private readonly ALVITIA.Forms.IWindowContext _window_context;
		private readonly TourDialogTabView _parent;
		private readonly RolloutTour _tour;
		private readonly DataGridControl _datagrid;
		private readonly TextEditMultilineControl _editor;
        private readonly TextButton _save_button;
        private readonly TextButton _saveclose_button;
        /// <summary>
        /// Working list of shops for this tour, not yet saved; the grid is bound to it, and
        /// _setExcelText replaces it as a whole instead of mutating it.
        /// </summary>
        private ImmutableArray<RolloutShop> _shops = ImmutableArray<RolloutShop>.Empty;
        /// <summary>
        /// Sorted, comma-joined ID set from the last processed editor text, so edits that leave the
        /// set unchanged skip the rebuild.
        /// </summary>
        private String _lastExcelTextKey = String.Empty;

        public TourDialogShopsView(IWindowContext window_context, TourDialogTabView parent, RolloutTour tour)
		{
            _window_context = window_context;
			_parent = parent;
			_tour = tour;

			Margin = 5;
            RowSpacing = 5;
            // Row 0 stretches for the grid and editor, and row 1 is a fixed 28-unit strip for the
            // buttons.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(28, GridUnitType.Absolute) });
            // The grid spans the first three columns and the editor takes the fixed 120-unit
            // fourth column; the buttons sit in column 1 (200) and columns 2–3 (80 + 120).
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200, GridUnitType.Absolute) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120, GridUnitType.Absolute) });

            _datagrid = new DataGridControl(_window_context);
            _datagrid.Margin = 0;
            SetRow(_datagrid, 0);
            SetColumn(_datagrid, 0);
            SetColumnSpan(_datagrid, 3);
            Children.Add(_datagrid);

            _editor = new TextEditMultilineControl(_window_context) { Margin = 0 };
            SetRow(_editor, 0);
            SetColumn(_editor, 3);
            SetColumnSpan(_editor, 1);
            Children.Add(_editor);

            _save_button = new TextButton(_window_context)
            {
                Text = "Übernehmen",
                ClickedCommand = new Command(() => _handleSaveButton()),
            };
            SetRow(_save_button, 1);
            SetColumn(_save_button, 1);
            SetColumnSpan(_save_button, 1);
            Children.Add(_save_button);

            _saveclose_button = new TextButton(_window_context)
            {
                Text = "Speichern",
                ClickedCommand = new Command(() => _handleSaveCloseButton()),
            };
            SetRow(_saveclose_button, 1);
            SetColumn(_saveclose_button, 2);
            SetColumnSpan(_saveclose_button, 2);
            Children.Add(_saveclose_button);

            // Icon column: each row gets its own Command that opens the shop dialog for that row's
            // shop through the RolloutView exposed by the parent tab view.
            _datagrid.Columns.Add(new DataGridImageColumn()
            {
                Header = new String[] { "Shop", "DFD-ID" },
                Filter = new DataGridFilterDefinition[] { new DataGridFilterDefinition { Type = DataGridFilterType.NOT_EMPTY_TEXT } },
                PropertyImage = new DataGridBasePropertyAccess<ImageResource,RolloutShop> { Load = o => AssetsForms.IMAGE_APPLICATION_FORM_EDIT },
                PropertyCommand = new DataGridBasePropertyAccess<Command,RolloutShop> { Load = o => new Command(() => _parent.RolloutView.OpenShopDialog(o)) },
                UseOriginalSize = true,
                Width = 28,
            });

            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Shop", "DFD-ID" },
                Footer = new DataGridFooterDefinition[] { new DataGridFooterDefinition() { Type = DataGridFooterType.STRING, Format = "{0} Shops" } },
                PropertyValue = new DataGridPropertyAccess<string,RolloutShop> { Load = o => o.shop_ext_id1, },
                Width = 70,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Shop", "PLZ" },
                PropertyValue = new DataGridPropertyAccess<string,RolloutShop> { Load = o => o.shop_addr_zip },
                Width = 70,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Shop", "Name" },
                PropertyValue = new DataGridPropertyAccess<string,RolloutShop> { Load = o => o.shop_name, },
                Width = 100,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Shop", "Account" },
                PropertyValue = new DataGridPropertyAccess<string,RolloutShop> { Load = o => o.shop_account, },
                Width = 100,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Shop", "SIS?" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutShop> { Load = o => o.shop_is_sis.ToString() },
                Width = 45,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Shop", "Prio" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutShop> { Load = o => o.shop_prio.ToString() },
                Width = 45,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Shop", "Prio (eff)" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutShop> { Load = o => o.shop_prio_effective.ToString() },
                Width = 65,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Shop", "PLZ" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutShop> { Load = o => o.shop_addr_zip },
                Width = 70,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Shop", "Stadt" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutShop> { Load = o => o.shop_addr_city },
                Width = 50,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Shop", "Straße" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutShop> { Load = o => o.shop_addr_street },
                Width = 50,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Shop", "Arbeitszeit" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutShop> { Load = o => o.WorktimePlanned.ToString() },
                Width = 80,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Team (Vorgabe)" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutShop> { Load = o => $"{o.OperationTeamsAsString}" },
                Width = 120,
                IsReadonly = true,
            });
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Teilbereiche" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutShop> { Load = o => $"{o.OperationSubtitlesAsString}" },
                Width = 500,
                IsReadonly = true,
            });
            // Shows the shop's current tour, coloured with its starting point's map colour, or
            // Color.Default when GetStartingpoint returns null.
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new String[] { "Bisherige Tour", "Name der Tour" },
                Footer = new DataGridFooterDefinition[] { new DataGridFooterDefinition() { Type = DataGridFooterType.STRING, Format = "{0} Touren" } },
                PropertyValue = new DataGridPropertyAccess<string,RolloutShop> { Load = o => o.GetTourTitle().Text, },
                PropertyBackgroundColor = new DataGridReadonlyPropertyAccess<Color,RolloutShop> { Load = o => o.GetStartingpoint()?.GetMapColor() ?? Color.Default, },
                Width = 100,
                IsReadonly = true,
            });

            // The initial list is every rollout shop for which HasShopAssignment(tour_id) holds,
            // in Rollout.Shops order.
            var tour_id = _tour.tour_id;
            _shops = _tour.Rollout.Shops.Where(s => s.HasShopAssignment(tour_id)).ToImmutableArray();

            // The text is set before the TextChanged handler is attached, so this initial fill
            // does not pass through _setExcelText and _lastExcelTextKey stays at its initial
            // value.
            _editor.Text = _getExcelText();
            _editor.TextChanged += (s, e) => _setExcelText(e.NewTextValue);

            // Binds the grid to the initial list; later edits rebind through _setExcelText.
            RebuildGrid();
		}

        private void _handleSaveButton()
        {
            _save();
        }

        /// <summary>
        /// Same save as the other button, then the tab view's CloseCommand; the null-conditional
        /// skips closing when no command is set.
        /// </summary>
        private void _handleSaveCloseButton()
        {
            _save();
            _parent.CloseCommand?.Execute(null);
        }

        /// <summary>
        /// Writes the working list back in two passes. First, every shop currently assigned to this
        /// tour is unassigned with tour 0 and starting point 0. Then each shop in _shops is
        /// assigned to this tour with starting point 0. A shop dropped from the text therefore ends
        /// up with no tour, and a listed shop that belonged to another tour is moved here. Both
        /// passes use AssignmentSource.HARDCODED.
        /// </summary>
        private void _save()
        {
            var tour_id = _tour.tour_id;
            // Starts as a delegate over Events.Empty, so the call after the loops still has
            // something to invoke when no shop is touched.
            var when_done = new RolloutSpecialEventDelegate(Events.Empty);

            foreach (var shop in _tour.Rollout.Shops)
            {
                if (shop.HasShopAssignment(tour_id))
                {
                    shop.SetShopAssignment((TourplannerTourIdentifier)0L, (TourplannerStartingpointIdentifier)0L, AssignmentSource.HARDCODED, out when_done);
                }
            }

            foreach (var shop in _shops)
            {
                shop.SetShopAssignment(tour_id, (TourplannerStartingpointIdentifier)0L, AssignmentSource.HARDCODED, out when_done);
            }

            // Invoked once, after both passes have finished.
            when_done();
        }

        private String _getExcelText()
        {
            // Joins with CRLF, one ID per line; for shops with IDs A1 and B2 the text is
            // "A1\r\nB2".
            return String.Join("\r\n", _shops.Select(s => s.shop_ext_id1));
        }

        private void _setExcelText(String value)
        {
            // A null value counts as empty text. Carriage returns are dropped so that CRLF line
            // ends split on LF alone.
            value = (value ?? String.Empty).Replace("\r", "");
            // Splits on line breaks, spaces, commas and semicolons, trims each piece, drops empty
            // ones and removes duplicates; "A1, B2;;A1\nC3" gives {A1, B2, C3}.
            var shop_ext_ids = value.Split('\n', '\r', ' ', ',', ';').Select(s => s.Trim()).Where(s => !String.IsNullOrEmpty(s)).ToImmutableHashSet();

            // Sorting makes the key independent of order and duplicates: "B2 A1" and "A1\nB2\nA1"
            // both give "A1,B2", so the second edit returns early without rebuilding.
            var key = String.Join(",", shop_ext_ids.OrderBy(i => i));
            if (key == _lastExcelTextKey)
            {
                return;
            }
            _lastExcelTextKey = key;

            // The new list follows Rollout.Shops order, not the typed order. IDs that match no
            // shop are dropped without notice, and every shop that shares a matching ID is
            // included. The editor text itself is left as typed.
            _shops = _tour.Rollout.Shops.Where(s => shop_ext_ids.Contains(s.shop_ext_id1)).ToImmutableArray();
            RebuildGrid();
        }

        /// <summary>
        /// Rebinds the grid to the current _shops array.
        /// </summary>
        public void RebuildGrid()
        {
            _datagrid.SetDataSource(_shops);
        }
    }

    /// <summary>
    /// Content of one tour tab, holding a single TourDialogShopsView and exposing the parent
    /// RolloutView and the tour to it.
    /// </summary>
    public sealed class TourDialogTabView : Xamarin.Forms.Grid
    {
        private readonly IWindowContext _window_context;
        private readonly RolloutView _parent;
        private readonly RolloutTour _tour;
        private readonly DesktopTabItem _shops_item;
        private readonly TourDialogShopsView _shops_view;
        /// <summary>
        /// Public so TourDialogShopsView can run it after saving; the constructor assigns it.
        /// </summary>
        public Command CloseCommand;

        public RolloutView RolloutView => _parent;
        public RolloutTour Tour => _tour;

        public TourDialogTabView(IWindowContext window_context, RolloutView parent, RolloutTour tour)
        {
            _window_context = window_context;
            _parent = parent;
            _tour = tour;

            RowSpacing = 0;
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            // Resolves the Skia window hosting this view and sends it a window close, which closes
            // the window rather than only removing this tab.
            CloseCommand = new Command(() =>
            {
                Skia.ElementModel.ToElementModel(this).SkiaRenderer.Platform.SkiaWindow.SendWindowClose();
            });

            _shops_view = new TourDialogShopsView(_window_context, this, tour);
            SetRow(_shops_view, 0);
            SetColumn(_shops_view, 0);
            Children.Add(_shops_view);
        }

        /// <summary>
        /// Returns the one shops view built in the constructor, whatever tab control is passed in.
        /// </summary>
        private View _getShopsView(DesktopTabControl p)
        {
            return _shops_view;
        }

    }

    /// <summary>
    /// Top-level dialog holding one closable tab per tour opened through AddTour.
    /// </summary>
    public sealed class TourDialogView : Xamarin.Forms.Grid
	{
		private readonly IWindowContext _window_context;
		private readonly DesktopTabControl _tabcontrol;
		private readonly RolloutView _parent;

		public RolloutView RolloutView => _parent;

        public TourDialogView(IWindowContext window_context, RolloutView parent)
		{
			_window_context = window_context;
			_parent = parent;

            RowSpacing = 0;
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            _tabcontrol = new DesktopTabControl(window_context);
			SetRow(_tabcontrol, 0);
			SetColumn(_tabcontrol, 0);
			Children.Add(_tabcontrol);
		}

        /// <summary>
        /// Builds the tab content up front; the tab's factory lambda returns that same instance
        /// each time it is called.
        /// </summary>
        public void AddTour(RolloutTour tour)
        {
            var content = new TourDialogTabView(_window_context, _parent, tour);
            // The key string "tour_tab_{tour_id}" must match the one FocusTour looks for; for
            // tour_id 42 it is "tour_tab_42".
            var tab = new DesktopTabItem(_window_context, $"Tour {tour.Title}", $"tour_tab_{tour.tour_id}", p => content)
            {
                IsClosable = true
            };
            _tabcontrol.AddTab(tab);
        }

        public void FocusTour(RolloutTour tour)
        {
            // Finds the tab whose Tag, cast to String, equals the key AddTour built for this tour,
            // and focuses it.
            _tabcontrol.FocusTab(_tabcontrol.FindTab(tab => (String)tab.Tag == $"tour_tab_{tour.tour_id}"));
        }

        /// <summary>
        /// Removes every tab from the tab control.
        /// </summary>
        internal void CloseAllTours()
        {
            _tabcontrol.RemoveAllTabs();
        }
    }
}
