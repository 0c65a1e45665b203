/*
 * Lists the rollout's operations in a data grid that fills the view's single cell. Only the first
 * column is editable: a visibility checkbox whose string value is mapped to and from
 * RolloutOperation.IsSelected. The text columns show subtitle, teams, shop count and first and
 * last day numbers, each through a Load-only accessor. The grid is bound once to
 * context.Rollout.Operations in the constructor. Callers use UpdateGrid after the operations
 * change so the rows show current data.
 */
using System;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Retail.Tourplanner.Globalization;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    public sealed class RolloutOperationsView : RolloutBaseView
    {
        private readonly RolloutRightView @_parent;
        private readonly DataGridControl _datagrid;

        public RolloutOperationsView(
            IWindowContext window_context,
            RolloutRightView parent,
            TourplannerContext context): base (window_context, context)
        {
            _parent = parent;
            RowSpacing = 10;

            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            _datagrid = new DataGridControl(_window_context);
            Grid.SetRow(_datagrid, 0);
            Grid.SetColumn(_datagrid, 0);
            Children.Add(_datagrid);

            // The checkbox round-trips through strings: Load gives "1" for selected and "0"
            // otherwise. Store sets IsSelected only when the value is exactly "1", so any other
            // value clears it. The filter offers set-all-true and set-all-false entries, and the
            // footer fills two counts into "{0} / {1}".
            _datagrid.Columns.Add(new DataGridCheckboxColumn
            {
                Header = new string[] { "Sichtbar" },
                Filter = new DataGridFilterDefinition[]
                {
                    new DataGridFilterDefinition
                    {
                        Type =  DataGridFilterType.TEXT_AND_CHECKBOX_SET,
                        TextItemSetAllTrue = "Teilbereiche auf der Karte anzeigen",
                        TextItemSetAllFalse = "Teilbereiche nicht auf der Karte anzeigen"
                    }
                },
                Footer = new DataGridFooterDefinition[]
                {
                    new DataGridFooterDefinition{  Type = DataGridFooterType.COUNTER_CHECKBOX, Format = "{0} / {1}" }
                },
                PropertyValue = new DataGridPropertyAccess<string, RolloutOperation> { Load = (o) => o.IsSelected ? "1" : "0", Store = (o, v) => { o.IsSelected = v == "1"; } },
                FontIconCheckboxTrue = AssetsSyvonex.FONT_ICON_VISIBILITY_CHECKBOX,
                FontIconCheckboxFalse = AssetsSyvonex.FONT_ICON_VISIBILITY_OFF_CHECKBOX,
                Width = 55
            });

            // This column and those after it have a Load accessor but no Store, and they are
            // marked IsReadonly, so edits never reach the model.
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new string[] { "Teilbereich" },
                Footer = new DataGridFooterDefinition[] {
                    new DataGridFooterDefinition{ Type = DataGridFooterType.COUNTER, Format = "{0} Teilbereiche" },
                },
                PropertyValue = new DataGridPropertyAccess<string, RolloutOperation> { Load = (o) => o.operation_subtitle },
                Width = 300, IsReadonly = true
            });

            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new string[] { "Team (Vorgabe)" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutOperation> { Load = (o) => o.OperationTeamsAsString },
                Width = 120, IsReadonly = true
            });

            // The count is shown as plain ToString text, so it is displayed as text, not as a
            // number.
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new string[] { "Anzahl Shops" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutOperation> { Load = (o) => o.CountShops.ToString() },
                Width = 100, IsReadonly = true
            });

            // The day columns read the _daynumber_min and _daynumber_max fields directly and show
            // the raw integer.
            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new string[] { "erster Tag" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutOperation> { Load = (o) => o._daynumber_min.ToString() },
                Width = 100, IsReadonly = true
            });

            _datagrid.Columns.Add(new DataGridTextColumn
            {
                Header = new string[] { "letzter Tag" },
                PropertyValue = new DataGridPropertyAccess<string, RolloutOperation> { Load = (o) => o._daynumber_max.ToString() },
                Width = 100, IsReadonly = true
            });

            // Binding happens after all columns are defined, so every row is loaded through the
            // complete set of accessors.
            _datagrid.SetDataSource(context.Rollout.Operations);
        }

        /// <summary>
        /// Values are re-read first, filters are applied next, and the rows are redrawn last. This
        /// lets the filters and display work from the operations' current state, such as IsSelected
        /// changed elsewhere.
        /// </summary>
        public void UpdateGrid()
        {
            _datagrid.Rows.UpdateValues();
            _datagrid.Rows.UpdateFilters();
            _datagrid.Rows.Refresh();
        }
    }
}
