/*
 * Builds the left pane of the rollout screen as a one-cell grid holding a tab control. The map tab
 * is fixed and cannot be closed, and closable tabs for single tours or for shop density are added
 * on request. Tour tabs are keyed by a tag built from the tour id, and AddTour and FocusTour both
 * rely on that tag to find the same tab.
 */
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail.Tourplanner.Pages
{
	public sealed class RolloutLeftView : RolloutBaseView
	{
		private readonly DesktopTabControl _tabcontrol;

		private readonly RolloutView _parent;

		private readonly DesktopTabItem _map_item;
		private readonly RolloutMapView _map_view;

		private readonly DesktopTabItem _log_item;
		private readonly RolloutLogView _log_view;



		public RolloutView RolloutView => _parent;

		public RolloutMapView MapView => _map_view;

		public RolloutLogView LogView => _log_view;


		public RolloutLeftView(IWindowContext window_context, TourplannerContext context, RolloutView parent) : base(window_context, context)
		{
			_parent = parent;

			this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.0, GridUnitType.Star) });
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(5.0, GridUnitType.Star) });

			_tabcontrol = new DesktopTabControl(_window_context);
			Xamarin.Forms.Grid.SetRow(_tabcontrol, 0);
			Xamarin.Forms.Grid.SetColumn(_tabcontrol, 0);
			this.Children.Add(_tabcontrol);


			_map_view = new RolloutMapView(_window_context, parent, context);
			_map_item = new DesktopTabItem(_window_context, "Karte", "map", p => _map_view) { IsClosable = false };
			_tabcontrol.AddTab(_map_item);

			_log_view = new RolloutLogView(_window_context, context);
			_log_item = new DesktopTabItem(_window_context, "Details", "logs", p => _log_view) { IsClosable = false };

			_tabcontrol.FocusTab(_map_item);
		}


		public void AddTour(RolloutTour tour)
		{
			// The tag is the lookup key, so calling AddTour twice for one tour leaves a single
			// tab. The cast assumes every tab's Tag is a string or null.
			var tag = $"tour_tab_{tour.tour_id}";
			var found_tab = _tabcontrol.FindTab(tab => (string)(tab.Tag) == tag);
			if(found_tab == null)
			{
				var view = new TourDialogTabView(_window_context, _parent, tour);
				var item = new DesktopTabItem(_window_context, $"Tour {tour.Title}", tag, p => view) { IsClosable = true };
				_tabcontrol.AddTab(item);

				// The command captures this tab item, so closing the tour view removes exactly its
				// own tab.
				view.CloseCommand = new Command(() =>
				{
					_tabcontrol.RemoveTab(item);
				});
			}
		}
		public void FocusTour(RolloutTour tour)
		{
			var tag = $"tour_tab_{tour.tour_id}";
			_tabcontrol.FocusTab(_tabcontrol.FindTab(tab => (string)(tab.Tag) == tag));
		}


		public void ShowDensity()
		{
			// Unlike tour tabs, no existing tab is searched for first, so each call adds another
			// density tab.
			var item = new DesktopTabItem(_window_context, "Dichte", "show_density", _createDensityView) { IsClosable = true };
			_tabcontrol.AddTab(item);
			_tabcontrol.FocusTab(item);
		}
		private View _createDensityView(DesktopTabControl p) => new MasterdataDensityView(_window_context, _parent.Context.Rollout.DensityPoints);
	}
}
