/*
 * Lets the user configure and launch an optimisation run of the tour plan, and save or reload the
 * rollout. Start reads the chosen iteration and thread counts and hands them to a background Algo
 * run. The run's start and end callbacks switch the parent RolloutExecView between its idle and
 * running pages. Every per-iteration and final result comes back through _on_resultFound. That
 * handler marshals onto the main thread to update the running page's counter, the shared
 * TourplannerContext, the sibling grids and the models. Picking a rule group applies it at once,
 * separately from starting a run.
 */
namespace ALVITIA.Retail.Tourplanner.Pages;

using System.Threading.Tasks;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Algorithm.Rules;
using EvaluationEventType = ALVITIA.Retail.Tourplanner.Algorithm.Rules.EvaluationType;
using ALVITIA.Retail.Tourplanner.Services.Adapters;
using ALVITIA.Skia;
using Xamarin.Forms;

public sealed class RolloutExecIdleView : RolloutBaseView
{
	#region Members

	private readonly RolloutRightView _parent;
	private readonly RolloutExecView _exec_view;
	private readonly SelectBox _selectbox_rulegroups;
	private readonly SelectBox _selectbox_iterations;
	private readonly SelectBox _selectbox_threads;
	private readonly TextButton _button_start;
	private readonly TextButton _button_save;
	private readonly TextButton _button_refresh;


	#endregion




	#region Constructor

	public RolloutExecIdleView(IWindowContext window_context, RolloutRightView parent, RolloutExecView exec_view, TourplannerContext context)
		: base(window_context, context)
	{
		_parent = parent;
		_exec_view = exec_view;

		// The grid has two fixed 24-unit rows over six columns that alternate auto-sized labels
		// and star-sized inputs. Row 0 holds three label/select pairs, and row 1 holds three
		// buttons that each span two columns.
		Padding = 10;
		RowSpacing = 10;
		ColumnSpacing = 10;
		RowDefinitions.Add(new RowDefinition { Height = new GridLength(24, GridUnitType.Absolute) });
		RowDefinitions.Add(new RowDefinition { Height = new GridLength(24, GridUnitType.Absolute) });
		ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
		ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
		ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

		var label_optimize = new TextControl(window_context) { Text = "Optimieren:" };
		Grid.SetRow(label_optimize, 0);
		Grid.SetColumn(label_optimize, 0);
		Children.Add(label_optimize);

		_selectbox_rulegroups = new SelectBox(window_context) { HeightRequest = 24 };
		var options_rulegroups = RuleGroup.RuleGroups.Select(rg => {
			var o = Option.From(rg.Description, rg.Description);
			o.SetParam(rg);
			return o;
		});
		_selectbox_rulegroups.Source = OptionSource.Create(() => options_rulegroups);
		_selectbox_rulegroups.SelectedOption = options_rulegroups.First();
		_selectbox_rulegroups.OptionSelectedCommand = new Command<OptionSelectedEventArgs>(e => {
			var o = e.NewOption;
			OnRuleGroupSelected(o.GetParam<RuleGroup>());
		});
		// Applies the first group explicitly, so the rules in force match the first option
		// preselected above before the user picks anything.
		OnRuleGroupSelected(RuleGroup.RuleGroups[0]);
		Grid.SetRow(_selectbox_rulegroups, 0);
		Grid.SetColumn(_selectbox_rulegroups, 1);
		Children.Add(_selectbox_rulegroups);

		var label_iterations = new TextControl(window_context) { Text = "Iterationen:" };
		Grid.SetRow(label_iterations, 0);
		Grid.SetColumn(label_iterations, 2);
		Children.Add(label_iterations);

		_selectbox_iterations = new SelectBox(window_context) { HeightRequest = 24 };
		_selectbox_iterations.Source = OptionSource.Create(() => new [] {
			Option.From(100, "100"),
			Option.From(500, "500"),
			Option.From(1000, "1000"),
			Option.From(2000, "2000"),
			Option.From(5000, "5000"),
			Option.From(10000, "10000"),
		});
		// Preselects 1000, the same number _onButtonStart passes as the ToInteger argument.
		_selectbox_iterations.SelectedOption = Option.From(1000, "1000");
		Grid.SetRow(_selectbox_iterations, 0);
		Grid.SetColumn(_selectbox_iterations, 3);
		Children.Add(_selectbox_iterations);

		var label_threads = new TextControl(window_context) { Text = "Parallelisierung:" };
		Grid.SetRow(label_threads, 0);
		Grid.SetColumn(label_threads, 4);
		Children.Add(label_threads);

		_selectbox_threads = new SelectBox(window_context) { HeightRequest = 24 };
		_selectbox_threads.Source = OptionSource.Create(() => new [] {
			Option.From(1, "Keine"),
			Option.From(2, "2-fach"),
			Option.From(3, "3-fach"),
			Option.From(4, "4-fach"),
			Option.From(5, "5-fach"),
			Option.From(6, "6-fach"),
			Option.From(7, "7-fach"),
			Option.From(8, "8-fach"),
		});
		// Key 1, labelled as no parallelism, is the default. Keys 1 to 8 are the only values
		// offered, which is exactly the range _onButtonStart clamps to.
		_selectbox_threads.SelectedOption = Option.From(1, "Keine");
		Grid.SetRow(_selectbox_threads, 0);
		Grid.SetColumn(_selectbox_threads, 5);
		Children.Add(_selectbox_threads);

		_button_start = new DesktopTextButton(window_context) { Text = "Planung starten", ClickedCommand = new Command(() => {
			_onButtonStart();
		})};
		Grid.SetRow(_button_start, 1);
		Grid.SetColumn(_button_start, 0);
		Grid.SetColumnSpan(_button_start, 2);
		Children.Add(_button_start);

		_button_save = new DesktopTextButton(window_context) { Text = "Speichern", ClickedCommand = new Command(() => {
			_onButtonSaveDraft();
		})};
		Grid.SetRow(_button_save, 1);
		Grid.SetColumn(_button_save, 2);
		Grid.SetColumnSpan(_button_save, 2);
		Children.Add(_button_save);

		_button_refresh = new DesktopTextButton(window_context) { Text = "Alles neu laden", ClickedCommand = new Command(() => {
			_onButtonRefreshAll();
		})};
		Grid.SetRow(_button_refresh, 1);
		Grid.SetColumn(_button_refresh, 4);
		Grid.SetColumnSpan(_button_refresh, 2);
		Children.Add(_button_refresh);
	}


	#endregion




	#region Methods

	public void OnRuleGroupSelected(RuleGroup rulegroup)
	{
		// The group is applied as soon as it is picked, not when a run starts.
		rulegroup.Apply();
	}

	private void _onButtonStart()
	{
		// The key is read through its string form and converted with ToInteger, given 1000 and 1
		// as arguments to match the preselected options. The thread count is then limited to 1..8,
		// so a key of 12 would become 8 and 0 would become 1.
		var max_iterations = _selectbox_iterations.SelectedOption.Key.ToString().ToInteger(1000);
		var count_threads = _selectbox_threads.SelectedOption.Key.ToString().ToInteger(1).Clamp(1, 8);
		StartAlgo(max_iterations, count_threads);
	}

	private void _onButtonSaveDraft()
	{
		// Saving is delegated to the TourplannerPlanAdapter service of the rollout source, which
		// receives both the window context and the tourplanner context.
		_context.Rollout.Source.GetService<TourplannerPlanAdapter>().SaveAndUpload(_window_context, _context);
	}

	private void _onButtonRefreshAll()
	{
		_parent.RolloutView.MainControl.RefreshRollout(_context);
	}

	#endregion




	#region Algo

	internal void StartAlgo(int max_iterations, int count_threads)
	{
		// The two callbacks switch the exec view to its running page and back. If Create returns
		// null, no run starts and the view stays idle.
		var algo = Algo.Create(_context, () => _onSetRunning(true), () => _onSetRunning(false));
		Log.Debug($"StartAlgo: {max_iterations}, {count_threads}, {algo}");
		if(algo != null)
		{
			// Per-iteration and completion events share one handler and are told apart there by
			// e.Type.
			algo.AfterIterationCommand = new Command<EvaluationEventArgs>(_on_resultFound);
			algo.DoneCommand = new Command<EvaluationEventArgs>(_on_resultFound);
			// The run goes to the thread pool and is not awaited, so every callback above can
			// arrive off the UI thread. That is why each handler marshals with
			// BeginInvokeOnMainThread.
			Tasks.Forget(Task.Run(() => algo.Start((IterationCount)max_iterations, (ThreadCount)count_threads)));
		}
	}

	private void _onSetRunning(bool value)
	{
		Device.BeginInvokeOnMainThread(() => {
			_exec_view.SetIsRunning(value);
		});
	}

	private void _on_resultFound(EvaluationEventArgs e)
	{ //Gibt die eigentlichen Ergebnisse aus Algo.cs zurück
		var algorithm_result = e.Evaluation_result.AlgoResult;
		// Events without an AlgoResult are dropped entirely, including the counter update.
		if(algorithm_result == null) return;

		Device.BeginInvokeOnMainThread(() => {
			// The counter is updated for every event, even Worse ones that are filtered out next.
			// For example, iteration 250 of 1000 reads as 250 von 1000.
			_exec_view.ExecRunningView.TextIterations.Text = $"{algorithm_result.Iteration} von {algorithm_result.IterationsMax}";
			this.SkiaRendererInvalidate();
		});
		// Worse results reach the grids and map only when the running page's intermediate-results
		// checkbox is ticked. The flag is read here on the calling thread, at event time.
		if((_exec_view.ExecRunningView.ShowWorseResults == false) && (e.Type == EvaluationEventType.Worse)) return;

		// The shared context result, the grid updates, the model writing and the output event
		// are all marshalled to the main thread, in this order.
		Device.BeginInvokeOnMainThread(() => {
			_context.AlgorithmResult = e.Evaluation_result.AlgoResult;
			_context.Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_INVALIDATE_MAP);
			_parent.ToursView.UpdateGrid();
			_parent.StartingpointsView.UpdateGrid();
			_parent.TeamsView.UpdateGrid();
			_parent.OperationsView.UpdateGrid();
			_parent.ShopsView.UpdateGrid();
			_parent.ShopsView.UpdateGrid();
		});
		Device.BeginInvokeOnMainThread(() => {
			// Even when shown, a Worse result is written into the models and announced as
			// OUTPUT_UPDATED only if it came from the main evaluation thread. Other event types
			// are always written.
			if((e.Type == EvaluationEventType.Worse) && (e.Evaluation_result.Thread != EvaluationEventThread.Main)) return;
			_context.WriteToModels(algorithm_result);
			_context.Rollout.SendSpecialEvent(RolloutSpecialEvent.OUTPUT_UPDATED);
		});
	}

	#endregion
}
