/*
 * Lists the operation groups for the selected server as rollouts, newest id first, in a read-only
 * grid with name, tour offset, start and end columns. The data is loaded synchronously in the
 * constructor. A double-click removes this view's own tab and then passes the chosen
 * RolloutDefinition to the supplied command.
 */
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;
using ALVITIA.Retail.Tourplanner.Models;
using ALVITIA.Retail.Tourplanner.Services.Adapters;
using ALVITIA.Standard;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
{
    public sealed class SelectRolloutForMasterdataView : Grid
    {
        private readonly IWindowContext _window_context;
        private readonly TourplannerMainControl _parent;
        private readonly DesktopTabControl _tabcontrol;
        private readonly DataGridControl _datagrid;
        /// <summary>
        /// May be null; _onDoubleClick calls it with ?. so a missing command is skipped.
        /// </summary>
        private readonly Command<RolloutDefinition> _command_selected;

        public SelectRolloutForMasterdataView(IWindowContext window_context, TourplannerMainControl parent, DesktopTabControl tabcontrol, Command<RolloutDefinition> command_selected)
        {
            _window_context = window_context;
            _parent = parent;
            _tabcontrol = tabcontrol;
            _command_selected = command_selected;

            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            _datagrid = new DataGridControl(_window_context);
            // The double-clicked item is cast to _Row. Anything else becomes null, and
            // _onDoubleClick ignores it.
            _datagrid.CommandDoubleClick = new Command<object>((o) => _onDoubleClick(o as _Row));

            _datagrid.SetRow(0);
            _datagrid.SetColumn(0);
            Children.Add(_datagrid);

            // Each header array gives the group caption followed by the column caption. Every
            // column here is read-only.
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new string[] { "Rollout", "Name" },
                PropertyValue = new DataGridPropertyAccess<string, _Row>() { Load = (o) => o.RolloutName },
                Width = 300,
                IsReadonly = true
            });

            // Offset, start and end all read through Definition.OperationGroup, so a row with a
            // null definition or group would throw while loading.
            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new string[] { "Rollout", "Touren-Offset" },
                PropertyValue = new DataGridPropertyAccess<string, _Row>() { Load = (o) => o.Definition.OperationGroup.operation_group_tour_offset.ToString() },
                Width = 100,
                IsReadonly = true
            });

            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new string[] { "Rollout", "Beginn" },
                PropertyValue = new DataGridPropertyAccess<string, _Row>() { Load = (o) => o.Definition.OperationGroup.operation_group_date_start.FormatLocal() },
                Width = 100,
                IsReadonly = true
            });

            _datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = new string[] { "Rollout", "Ende" },
                PropertyValue = new DataGridPropertyAccess<string, _Row>() { Load = (o) => o.Definition.OperationGroup.operation_group_date_end.FormatLocal() },
                Width = 100,
                IsReadonly = true
            });

            // The query runs on whatever thread builds this view, before the view is shown.
            var adapter = new WebSource(_window_context.Wrapper).GetService<OperationGroupAdapter>();
            var serverId = ServerInfo.SelectedServerId;

            var items = new List<_Row>();

            // Rows are sorted by descending id, so ids 7, 12 and 9 are listed as 12, 9, 7.
            foreach (var dbRow in adapter.GetBy(serverId, null, true).OrderByDescending((og) => og.id))
            {
                var definition = new RolloutDefinition(dbRow);

                items.Add(new _Row() { Definition = definition });
            }

            _datagrid.SetDataSource(items);
        }

        private void _onDoubleClick(_Row row)
        {
            if (row == null)
                return;

            // The tab is removed before the command runs, so the command's handler already finds
            // this view's tab gone.
            _tabcontrol.RemoveTab(_tabcontrol.FindTabWithContent(this));
            _command_selected?.Execute(row.Definition);
        }

        private sealed class _Row
        {
            /// <summary>
            /// Computed from Definition on every read rather than stored.
            /// </summary>
            public string RolloutName { get { return Definition.MakeRolloutName(); } }
            public RolloutDefinition Definition { get; set; }
        }
    }
}
