/*
 * Lists every operation group of the selected server as a rollout row showing its tour offset,
 * dates and number of existing plans, and starts a new plan when a row is double-clicked. The
 * constructor builds a single-cell grid around a data grid and defines the columns. It then loads
 * plans and operation groups synchronously through WebSource adapters and hands the rows to the
 * grid. The double-click handler rejects rows whose tour offset is 1 or less. When plans already
 * exist for that rollout it asks for two confirmations in a row, and in every accepted case it
 * closes the tab holding this view before asking the parent control to create the rollout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;
using ALVITIA.Retail.Tourplanner.Models;
using ALVITIA.Retail.Tourplanner.Services.Adapters;
using ALVITIA.Standard;
using Xamarin.Forms;
using Fg = ALVITIA.Forms.DataGridFooterType;

namespace ALVITIA.Retail.Tourplanner.Pages
{
	/// <summary>
	/// CreatePlanView
	/// </summary>
	public sealed class CreatePlanView : Grid
	{
		/// <summary>
		/// Kontruktor
		/// </summary>
		/// <param name="window_context"></param>
		/// <param name="parent"></param>
		/// <param name="tabcontrol"></param>
		public CreatePlanView(IWindowContext window_context, TourplannerMainControl parent, DesktopTabControl tabcontrol)
		{
			this._window_context = window_context;
			this._parent = parent;
			this._tabcontrol = tabcontrol;
			this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.0, GridUnitType.Star) });
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
			this._datagrid = new DataGridControl(this._window_context);
			// Items arriving from the grid are cast to _Row; anything else becomes null, which the
			// handler ignores.
			this._datagrid.CommandDoubleClick = new Command<Object>(o => { this._onDoubleClick(o as _Row); });
			Grid.SetRow(this._datagrid, 0);
			Grid.SetColumn(this._datagrid, 0);
			this.Children.Add(this._datagrid);
			this._datagrid.Columns.Add(new DataGridTextColumn() { Header = new string[] { "Rollout", "Name" }, PropertyValue = new DataGridPropertyAccess<string, _Row>() { Load = o => o.RolloutName }, Width = 300, IsReadonly = true });
			this._datagrid.Columns.Add(new DataGridTextColumn() { Header = new string[] { "Rollout", "Touren-Offset" }, PropertyValue = new DataGridPropertyAccess<string, _Row>() { Load = o => o.Definition.OperationGroup.operation_group_tour_offset.ToString() }, Width = 100, IsReadonly = true });
			this._datagrid.Columns.Add(new DataGridTextColumn() { Header = new string[] { "Rollout", "Beginn" }, PropertyValue = new DataGridPropertyAccess<string, _Row>() { Load = o => o.Definition.OperationGroup.operation_group_date_start.FormatLocal() }, Width = 100, IsReadonly = true });
			this._datagrid.Columns.Add(new DataGridTextColumn() { Header = new string[] { "Rollout", "Ende" }, PropertyValue = new DataGridPropertyAccess<string, _Row>() { Load = o => o.Definition.OperationGroup.operation_group_date_end.FormatLocal() }, Width = 100, IsReadonly = true });
			// The cell text depends on count_plans: 0 gives an empty cell, 1 gives "1 Planung" and
			// 3 gives "3 Planungen", while the footer reads the plain number through
			// PropertyValueForFooter.
			this._datagrid.Columns.Add(new DataGridTextColumn() {
				Header = new string[] { "Planungen", "Anzahl" }, Footer = new[] { new DataGridFooterDefinition() { Type = Fg.Count, Format = "{0} Planungen" } },
				PropertyValue = new DataGridPropertyAccess<string, _Row>() {
					Load = o => o.count_plans == 0 ? "" : (o.count_plans == 1 ? "1 Planung" : string.Format("{0} Planungen", o.count_plans))
				},
				PropertyValueForFooter = new DataGridReadonlyPropertyAccess<string, _Row>() { Load = o => o.count_plans.ToString() },
				Width = 150, IsReadonly = true
			});

			// make data
			var api = new WebSource(window_context.Wrapper);
			// Both adapter queries below use this same server id, so rows and plan counts refer to
			// one server.
			var sid = ServerInfo.SelectedServerId;

			TourplannerPlanModel[] tourplanner_plans = { };
			var tourplanner_plans_list = api.GetService<TourplannerPlanAdapter>().GetBy(sid, null, true);
			if (tourplanner_plans_list != null)
			{
				// Keeps only plans tied to an operation group (id above 0) whose mode passes
				// IsAny("MANUAL") and whose source passes IsAny("APP"), newest first; the sort key
				// is tourplanner_plan_time_planned when IsNotNull holds for it and stime
				// otherwise.
				tourplanner_plans = tourplanner_plans_list.Where(t => t.tourplanner_plan_operation_group_id > 0)
					.Where(t => t.tourplanner_plan_mode.IsAny("MANUAL"))
					.Where(t => t.tourplanner_plan_source.IsAny("APP"))
					.OrderByDescending(t => (t.tourplanner_plan_time_planned.IsNotNull() ? t.tourplanner_plan_time_planned : t.stime))
					.ToArray();
				api.GetService<TourplannerPlanAdapter>().MakeIndices(tourplanner_plans);
			}

			List<_Row> list = new List<_Row>();

			var operation_groups = api.GetService<OperationGroupAdapter>().GetBy(sid, null, true);
			// Rows are ordered by rollout start date, latest first.
			foreach (var operation_group in operation_groups.OrderByDescending(og => og.operation_group_date_start))
			{
				RolloutDefinition definition = new RolloutDefinition(operation_group);
				// Counts over the whole list returned by GetBy, so plans left out by the mode and
				// source filters above are counted as well.
				int count_plans = tourplanner_plans_list.Where(tp => tp.tourplanner_plan_operation_group_id == operation_group.id).Count();
				list.Add(new _Row() {
					Definition = definition,
					count_plans = count_plans

				});
			}
			this._datagrid.SetDataSource(list);
		}

		private class _Row
		{
			/// <summary>
			/// The name is computed from the definition on every read, so Definition must be set
			/// before the grid shows the row.
			/// </summary>
			public string RolloutName { get { return this.Definition.MakeRolloutName(); } }
			public RolloutDefinition Definition { get; set; }
			public int count_plans { get; set; }
		}

		private void _onDoubleClick(_Row row)
		{
			if (row == null)
			{
				return;
			}

			// An offset of 0 or 1 is treated as not set, so the user only gets a message and no
			// plan is created.
			if (row.Definition.OperationGroup.operation_group_tour_offset <= 1)
			{
				Dialogs.OpenMessageBox(this._window_context, "Für diesen Rollout ist kein gültiges Touren-Offset gesetzt.");
				return;
			}

			// With existing plans, the second dialog opens only when the first returns true, and
			// the rollout is created only when the second also returns true; any other result
			// leaves the tab open.
			if (row.count_plans > 0)
			{
				string q1 = "Sind Sie sicher, dass Sie eine neue Planung erstellen wollen? \n \n" +
				"Es kann pro Rollout nur eine finale Planung geben. \n \n" +
				"Bitte erstellen Sie nur dann eine neue Planung, wenn alle bisherigen Daten verworfen werden sollen. \n \n" +
				string.Format("Es gibt bereits {0} Planungen.", row.count_plans);
				var parameters1 = new ConfirmDialogParameters(this._window_context)
				{
					Title = "Planung erstellen",
					Message = q1,
					ButtonConfirm = "#yes",
					ButtonCancel = "#cancel",
					HandleResult = res => {
						if (res == true)
						{
							string q2 = "Sind Sie *wirklich* sicher, dass Sie eine neue Planung erstellen wollen, statt einen Speicherstand zu laden?";
							var parameters2 = new ConfirmDialogParameters(this._window_context)
							{
								Title = "Planung erstellen",
								Message = q2,
								ButtonConfirm = "#yes",
								ButtonCancel = "#cancel",
								HandleResult = res2 => {
									if (res2 == true)
									{
										// Closes the tab showing this view, found by its content,
										// and then the parent creates the rollout from the chosen
										// definition.
										this._tabcontrol.RemoveTab(this._tabcontrol.FindTabWithContent(this));
										this._parent.CreateRollout(row.Definition);
									}
								}
							};
							Dialogs.OpenConfirmDialog(parameters2);
						}
					}
				};
				Dialogs.OpenConfirmDialog(parameters1);
			}
			else
			{
				// When no plan exists for the rollout yet, the tab is closed and the rollout
				// created at once, without dialogs.
				this._tabcontrol.RemoveTab(this._tabcontrol.FindTabWithContent(this));
				this._parent.CreateRollout(row.Definition);
			}
		}

		/// <summary>
		/// Used for the message box and the confirm dialogs opened by the double-click handler.
		/// </summary>
		private readonly IWindowContext _window_context;

		/// <summary>
		/// Receives the CreateRollout call for the chosen row.
		/// </summary>
		private readonly TourplannerMainControl _parent;

		private readonly DesktopTabControl _tabcontrol;

		private readonly DataGridControl _datagrid;
	}
}
