/*
 * Shows the rollout's teams in a single-cell grid layout filled by one data grid, with one row per
 * team. The rows come from wrapping each raw team of the shared context's rollout in a
 * GridModelTeam. RebuildGrid replaces the whole data source and runs when the view is built and
 * each time its tab is shown. UpdateGrid only re-reads values on the existing rows.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using ALVITIA;
using ALVITIA.Ioc;
using ALVITIA.Json;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Standard.Http;

namespace ALVITIA.Retail.Tourplanner.Pages
{
	public sealed class RolloutTeamsView : RolloutBaseView, IDesktopTabContentControl
	{
		readonly RolloutRightView                                         _parent;
		readonly DataGridControl                                          _datagrid;

		public RolloutTeamsView(IWindowContext window_context, RolloutRightView parent, TourplannerContext context) : base(window_context, context)
		{
			_parent                                      = parent;
			RowSpacing                                   = 10;
			
			// One star-sized row and one star-sized column, so the data grid placed at 0,0 takes
			// all available space.
			RowDefinitions.Add(new RowDefinition() {Height = new GridLength(1, GridUnitType.Star)});
			
			ColumnDefinitions.Add(new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)});
			
			_datagrid                                    = new DataGridControl(window_context);
			Grid.SetRow(_datagrid, 0);
			Grid.SetColumn(_datagrid, 0);	
			Children.Add(_datagrid);
			
			// The visibility column is read through GetIsSelected and written back through
			// SetIsSelected. Its filter header offers set-all-true and set-all-false items, and
			// its footer counts checked rows against all rows with the "{0} / {1}" format.
			_datagrid.Columns.Add(new DataGridCheckboxColumn() {Header = new[] {"Sichtbar"}, Filter = new[] {new DataGridFilterDefinition() {Type = DataGridFilterType.CheckboxSetAll, TextItemSetAllTrue = "Teams auf der Karte anzeigen", TextItemSetAllFalse = "Teams nicht auf der Karte anzeigen"}},  Footer = new[] {new DataGridFooterDefinition() {Type = DataGridFooterType.CheckboxCount, Format = "{0} / {1}"}}, PropertyValue = new DataGridPropertyAccess<string, GridModelTeam>() {Load = (o) => o.GetIsSelected(), Store = (o, v) => o.SetIsSelected(v)}, FontIconCheckboxTrue = AssetsSyvonex.FONT_ICON_VISIBILITY_CHECKBOX, FontIconCheckboxFalse = AssetsSyvonex.FONT_ICON_VISIBILITY_OFF_CHECKBOX, Width = 55});
			_datagrid.Columns.Add(new DataGridTextColumn() {Header = new[] {"Team"},                                       Footer = new[] {new DataGridFooterDefinition() {Type = DataGridFooterType.Count,         Format = "{0} Teams"}},    PropertyValue = new DataGridPropertyAccess<string, GridModelTeam>() {Load = (o) => o.GetTitle()},                                                                                                                                        Width = 200, IsReadonly = true});
			// Unlike the title and result columns, this column has a Store delegate and no
			// IsReadonly flag, so edits in the grid are written back through SetAlgoPass.
			_datagrid.Columns.Add(new DataGridTextColumn() {Header = new[] {"Bevorzugung"},                                                                                                   PropertyValue = new DataGridPropertyAccess<string, GridModelTeam>() {Load = (o) => o.GetAlgoPass(), Store = (o, v) => o.SetAlgoPass(v)},                                                                                                         Width = 120});	
			_datagrid.Columns.Add(new DataGridTextColumn() {Header = new[] {"Strecke"},                                                                                                   PropertyValue = new DataGridPropertyAccess<string, GridModelTeam>() {Load = (o) => o.GetResultKilometerForDisplay()},                                                                                                                                 Width = 80, IsReadonly = true});	
			_datagrid.Columns.Add(new DataGridTextColumn() {Header = new[] {"Shops"},                                                                                                   PropertyValue = new DataGridPropertyAccess<string, GridModelTeam>() {Load = (o) => o.GetResultShopCountForDisplay()},                                                                                                                                 Width = 80, IsReadonly = true});	
			_datagrid.Columns.Add(new DataGridTextColumn() {Header = new[] {"fertig nach"},                                                                                 PropertyValue = new DataGridPropertyAccess<string, GridModelTeam>() {Load = (o) => o.GetResultDayCountForDisplay()},                                                                                                                                  Width = 80, IsReadonly = true});	

			// Fills the grid once at construction, so the view shows data before its tab is first
			// shown.
			RebuildGrid();
		}
		public void                                                       RebuildGrid()
		{
			// Builds a fresh GridModelTeam for every team on each call, so any state kept only in
			// the previous wrappers is not carried over.
			_datagrid.SetDataSource(_context.Rollout.Teams.EnumerateRaw().Select((o) => new GridModelTeam(_window_context, o)));
		}
		public void 											          UpdateGrid()
		{
			// Values are re-read first, then filters are re-applied and the rows are redrawn, so
			// filtering works on current values without replacing the row set.
			_datagrid.Rows.UpdateValues();
			_datagrid.Rows.UpdateFilters();
			_datagrid.Rows.Refresh();
		}

		/// <summary>
		/// Rebuilds rather than updates, so teams added to or removed from the rollout while the
		/// tab was hidden are reflected when it reappears.
		/// </summary>
		void                                                              IDesktopTabContentControl.SendTabShown(DesktopTabItem item, DesktopTabControl tabcontrol)
		{
			RebuildGrid();
		}
		/// <summary>
		/// Nothing is released or saved when the tab is hidden. The grid keeps its rows until the
		/// next rebuild.
		/// </summary>
		void                                                              IDesktopTabContentControl.SendTabHidden(DesktopTabItem item, DesktopTabControl tabcontrol)
		{
		}
	}
}
