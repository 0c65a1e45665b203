/*
 * Shows a centered dialog that lists the rollout's starting points sorted by tour title, with
 * seven read-only columns. Open is the only way to create it, because the constructor is private.
 * Open wraps the caller's callback in SelectedCommand and shows the dialog on the main thread. A
 * double-click passes the row's starting point to that command and then closes the dialog. In test
 * mode Open returns without building anything.
 */
using System;
using System.Linq;
using Xamarin.Forms;

using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Models;
using Plugin.ExternalMaps;
using Xamarin.Essentials;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    public sealed class SelectShopAssignmentDialog : DialogControl, IPermissionsDisable
    {
        /// <summary>
        /// Assigned by Open. _onDoubleClick invokes it null-safely.
        /// </summary>
        public Command<RolloutStartingpoint> SelectedCommand;

        private readonly TourplannerContext _context;
        private readonly DataGridControl _datagrid;

        private SelectShopAssignmentDialog(IWindowContext window_context, TourplannerContext context) : base(window_context, "Tour auswählen")
        {
            _context = context;

            Padding = 5;
            DialogPlacement = DialogPlacement.Center;
            WidthRequest = 500;
            HeightRequest = 700;

            _datagrid = new DataGridControl(window_context);
            // The double-clicked item is cast to GridModelStartingpoint, and its ViewModelContext
            // is passed on. A non-matching item yields null, which still closes the dialog.
            _datagrid.CommandDoubleClick = new Command<object>((o) => _onDoubleClick((o as GridModelStartingpoint)?.ViewModelContext));

            _datagrid.SetRow(0);
            _datagrid.SetColumn(0);
            _datagrid.SetColumnSpan(2);
            Content = _datagrid;

            // The footer puts the total count into the format, so a count of 12 shows as "12
            // Tour-Namen".
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new string[] { "Daten zur Tour", "Tour-Name" },
                Footer = new DataGridFooterDefinition[] { new DataGridFooterDefinition() { Type = DataGridFooterType.TotalCount, Format = "{0} Tour-Namen" } },
                PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint>() { Load = (o) => o.GetTourTitle().Text },
                PropertyBackgroundColor = new DataGridReadonlyPropertyAccess<Color, GridModelStartingpoint>() { Load = (o) => o.GetMapColor() },
                Width = 100,
                IsReadonly = true
            });

            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new string[] { "Daten zur Tour", "Kandidat" },
                Footer = new DataGridFooterDefinition[] { new DataGridFooterDefinition() { Type = DataGridFooterType.TotalCount, Format = "{0} Benutzer" } },
                PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint>() { Load = (o) => o.GetTourUserName(TourplannerTourUserKind.Candidate) },
                Width = 100,
                IsReadonly = true
            });

            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new string[] { "Daten zur Tour", "Team" },
                Footer = new DataGridFooterDefinition[] { new DataGridFooterDefinition() { Type = DataGridFooterType.TotalCount, Format = "{0} Teams" } },
                PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint>() { Load = (o) => o.GetTourTeamNameAsString() },
                Width = 50,
                IsReadonly = true
            });

            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new string[] { "Daten zur Tour", "PLZ" },
                PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint>() { Load = (o) => o.GetZip() },
                PropertyIsInvalid = new DataGridReadonlyPropertyAccess<bool, GridModelStartingpoint>() { Load = (o) => !o.GetIsHomeLocationValid() },
                Width = 50,
                IsReadonly = true
            });

            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new string[] { "Daten zur Tour", "Erster Tag" },
                PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint>() { Load = (o) => o.GetDayStart() },
                Width = 55,
                IsReadonly = true
            });

            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new string[] { "Daten zur Tour", "Anzahl Tage" },
                PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint>() { Load = (o) => o.GetDayCount() },
                Width = 50,
                IsReadonly = true
            });

            // The stored radius value and the displayed text come from separate getters.
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new string[] { "Daten zur Tour", "Radius" },
                PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint>() { Load = (o) => o.GetHomeRadius() },
                PropertyValueForDisplay = new DataGridReadonlyPropertyAccess<string, GridModelStartingpoint>() { Load = (o) => o.GetHomeRadiusForDisplay() },
                Width = 60,
                IsReadonly = true
            });

            // The grid is filled once here. RebuildGrid or UpdateGrid must be called again to
            // reflect later changes.
            RebuildGrid();
        }

        public void RebuildGrid()
        {
            // Replaces the data source with a fresh GridModelStartingpoint for each raw starting
            // point, ordered by TourTitle, so existing row models are discarded.
            _datagrid.SetDataSource
            (
                _context.Rollout.Startingpoints.EnumerateRaw().OrderBy((t) => t.TourTitle).Select
                (
                    (t) => new GridModelStartingpoint(_window_context, t)
                )
            );
        }

        public void UpdateGrid()
        {
            // Keeps the current row models. Values are re-read first, then filters are reapplied,
            // then the display is refreshed.
            _datagrid.Rows.UpdateValues();
            _datagrid.Rows.UpdateFilters();
            _datagrid.Rows.Refresh();
        }

        private void _onDoubleClick(RolloutStartingpoint tour)
        {
            if (tour != null)
                SelectedCommand?.Execute(tour);

            // The dialog closes whether or not a starting point was found.
            CloseDialog();
        }

        public static void Open(IWindowContext window_context, TourplannerContext context, Action<RolloutStartingpoint> send_selected)
        {
            // Reassigning the parameter only changes the local copy. The method returns before any
            // dialog exists, so the callback is never invoked.
            if (global::Platform.TestMode)
            {
                send_selected = Events.Empty;
                return;
            }

            var dialog = new SelectShopAssignmentDialog(window_context, context);

            dialog.SelectedCommand = new Command<RolloutStartingpoint>((t) =>
            {
                // send_selected is not null-checked, so a null action fails only when a row is
                // picked.
                send_selected.Invoke(t);
            });

            // The dialog is built on the caller's thread but opened via BeginInvokeOnMainThread,
            // so Open returns before the dialog is shown.
            Device.BeginInvokeOnMainThread(() =>
            {
                window_context.GetNavigation().OpenDialog(dialog);
            });
        }
    }
}
