/*
 * Hosts the planning controls in a single non-closable Planung tab whose content swaps between the
 * idle page and the running page. Both pages are built once and kept in fields, so their
 * selections and state persist across runs. SetIsRunning picks which page is visible; it is called
 * from the idle page's start and end callbacks on the main thread.
 */
namespace ALVITIA.Retail.Tourplanner.Pages;

using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

public sealed class RolloutExecView : RolloutBaseView
{
	#region Members

	private readonly RolloutRightView _parent;
	private readonly DesktopTabControl _tabcontrol;
	private readonly ToggledVisibilityControl _layout;
	private readonly RolloutExecRunningView _exec_running_view;
	private readonly RolloutExecIdleView _exec_idle_view;

	#endregion





	#region Properties

	public RolloutExecRunningView ExecRunningView => _exec_running_view;
	public RolloutExecIdleView ExecIdleView => _exec_idle_view;

	#endregion





	#region Constructor

	public RolloutExecView(IWindowContext window_context, RolloutRightView parent, TourplannerContext context)
		: base(window_context, context)
	{
		_parent = parent;

		_tabcontrol = new DesktopTabControl(window_context);
		Grid.SetRow(_tabcontrol, 0);
		Grid.SetColumn(_tabcontrol, 0);

		_layout = new ToggledVisibilityControl();

		_exec_running_view = new RolloutExecRunningView(_window_context, parent, this, context);
		_exec_idle_view = new RolloutExecIdleView(_window_context, parent, this, context);

		_layout.AddChild(_exec_running_view);
		_layout.AddChild(_exec_idle_view);
		// Starts on the idle page, since no run exists yet.
		_layout.SetChildVisible(_exec_idle_view);

		// The content factory ignores its parameter and returns the same toggled layout each time.
		var plan_tab = new DesktopTabItem(window_context, "Planung", "plan_control", p => _layout){IsClosable = false};
		_tabcontrol.AddTab(plan_tab);
		_tabcontrol.FocusTab(plan_tab);

		ColumnDefinitions = new ColumnDefinitionCollection
		{
			new ColumnDefinition { Width = GridLength.Star },
		};

		RowDefinitions = new RowDefinitionCollection
		{
			new RowDefinition { Height = GridLength.Star },
		};

		Children.Add(_tabcontrol);
	}

	#endregion




	#region Methods

	public void SetIsRunning(bool value)
	{
		if(value)
		{
			_layout.SetChildVisible(_exec_running_view);
		}
		else
		{
			_layout.SetChildVisible(_exec_idle_view);
		}
	}

	#endregion
}
