/*
 * Shows saved manual app plans, newest first, and reopens the one that is double-clicked. The
 * constructor sets up a single-cell grid with a data grid whose columns format values through the
 * parent's global data. It then fetches and filters the plans inside a progress dialog and passes
 * the result to the grid in a second callback. A double-click closes the tab holding this view and
 * asks the parent to open the rollout from the chosen plan.
 */
using System;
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
	/// LoadPlanFromSaveView
	/// </summary>
	public sealed class LoadPlanFromSaveView : Grid
	{
		/// <summary>
		/// Kontruktor
		/// </summary>
		/// <param name="window_context"></param>
		/// <param name="parent"></param>
		/// <param name="tabcontrol"></param>
		public LoadPlanFromSaveView(IWindowContext window_context, TourplannerMainControl parent, DesktopTabControl tabcontrol)
		{
			this._parent = parent;
			this._tabcontrol = tabcontrol;
			this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.0, GridUnitType.Star) });
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
			this._datagrid = new DataGridControl(window_context);
			// Grid items are cast to TourplannerPlanModel; anything else is passed on as null.
			this._datagrid.CommandDoubleClick = new Command<Object>(o => { this._onDoubleClick(o as TourplannerPlanModel); });
			Grid.SetRow(this._datagrid, 0);
			Grid.SetColumn(this._datagrid, 0);
			this.Children.Add(this._datagrid);

			// Captured by the column lambdas below, which use it to resolve rollout names and
			// format authors.
			var global_data = parent.GlobalData;
			this._datagrid.Columns.Add(new DataGridTextColumn() { Header = new string[] { "Datum der Planung" }, PropertyValue = new DataGridPropertyAccess<string, TourplannerPlanModel>() { Load = o => o.GetTimePlanned() }, Width = 140, IsReadonly = true });
			// The TextUnique footer fills "{0} Rollouts"; the author column below does the same
			// with "{0} Benutzer".
			this._datagrid.Columns.Add(new DataGridTextColumn() {
				Header = new string[] { "Rollout" },
				Footer = new[] {
					new DataGridFooterDefinition() { Type = Fg.TextUnique, Format = "{0} Rollouts" }
				},
				PropertyValue = new DataGridPropertyAccess<string, TourplannerPlanModel>() { Load = o => o.GetOperationGroupName(global_data) ?? "" },
				Width = 250, IsReadonly = true
			});
			this._datagrid.Columns.Add(new DataGridTextColumn() { Header = new string[] { "Name der Planung" }, PropertyValue = new DataGridPropertyAccess<string, TourplannerPlanModel>() { Load = o => o.GetTitle() }, Width = 400, IsReadonly = true });
			this._datagrid.Columns.Add(new DataGridTextColumn() {
				Header = new string[] { "Autor" },
				Footer = new[] {
					new DataGridFooterDefinition() { Type = Fg.TextUnique, Format = "{0} Benutzer" }
				},
				PropertyValue = new DataGridPropertyAccess<string, TourplannerPlanModel>() { Load = o => o.GetUserFormatted(global_data) },
				Width = 200, IsReadonly = true
			});

			// The first callback loads and filters the plans, and its result, the array or null,
			// is handed to the second callback, which sets the grid's data source.
			ProgressDialog2.LoadWithProgress(window_context, "LoadPlanFromSaveView", () => {
				// make data
				var api = new WebSource(window_context.Wrapper);
				var sid = ServerInfo.SelectedServerId;

				var tourplanner_plans_list = api.GetService<TourplannerPlanAdapter>().GetBy(sid, null, true);
				if (tourplanner_plans_list != null)
				{
					// Same filter and sort as the create-plan list: operation group id above 0,
					// mode passing IsAny("MANUAL"), source passing IsAny("APP"), ordered by
					// planned time with stime as fallback, newest first.
					var plans = tourplanner_plans_list.Where(t => t.tourplanner_plan_operation_group_id > 0)
						.Where(t => t.tourplanner_plan_mode.IsAny("MANUAL"))
						.Where(t => t.tourplanner_plan_source.IsAny("APP"))
						.OrderByDescending(t => (t.tourplanner_plan_time_planned.IsNotNull() ? t.tourplanner_plan_time_planned : t.stime))
						.ToArray();
					api.GetService<TourplannerPlanAdapter>().MakeIndices(plans);
					return plans;
				}
				// When the adapter returns null, null goes on to SetDataSource.
				return null;
			}, plans => {
				this._datagrid.SetDataSource(plans);
			});
		}

		private void _onDoubleClick(TourplannerPlanModel row)
		{
			// Closes this view's tab first, then the parent opens the rollout built from the
			// chosen plan.
			this._tabcontrol.RemoveTab(this._tabcontrol.FindTabWithContent(this));

			this._parent.OpenRolloutFromTourplannerPlan(row);
		}

		/// <summary>
		/// Supplies GlobalData for the columns and opens the chosen plan.
		/// </summary>
		private readonly TourplannerMainControl _parent;

		private readonly DesktopTabControl _tabcontrol;

		private readonly DataGridControl _datagrid;
	}
}
