/*
 * Shows the page displayed while an optimisation runs: a stop button, an iteration counter and a
 * checkbox for intermediate results. It holds no run logic itself. The idle page's result handler
 * writes into TextIterations and reads ShowWorseResults, while Stop only raises the static
 * Algo.ForceStop flag.
 */
namespace ALVITIA.Retail.Tourplanner.Pages;

using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Retail.Tourplanner.Algorithm;
using Xamarin.Forms;
using CheckedChangedEventArgs = ALVITIA.Forms.CheckedChangedEventArgs;

public sealed class RolloutExecRunningView : RolloutBaseView
{
	#region Members

	private readonly RolloutRightView _parent;
	private readonly RolloutExecView _exec_view;
	private readonly TextControl _text_iterations;
	private readonly TextButton _button_stop;
	private readonly CheckBoxControl _checkbox_show_worse;
	/// <summary>
	/// Mirrors the checkbox. It starts false like the checkbox and is changed only by its
	/// CheckedChangedCommand.
	/// </summary>
	private bool _show_worse_results;


	#endregion




	#region Properties

	public TextControl TextIterations => _text_iterations;
	public bool ShowWorseResults => _show_worse_results;

	#endregion




	#region Constructor

	public RolloutExecRunningView(IWindowContext window_context, RolloutRightView parent, RolloutExecView exec_view, TourplannerContext context)
		: base(window_context, context)
	{
		_parent = parent;
		_exec_view = exec_view;

		Padding = 10;
		RowSpacing = 10;
		ColumnSpacing = 10;
		// Uses the same six-column grid as the idle page. The stop button spans columns 0 to 3 of
		// row 1, and the checkbox and counter sit in columns 4 and 5.
		RowDefinitions.Add(new RowDefinition { Height = new GridLength(24, GridUnitType.Absolute) });
		RowDefinitions.Add(new RowDefinition { Height = new GridLength(24, GridUnitType.Absolute) });
		ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
		ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
		ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

		var label_optimize = new TextControl(_window_context) { Text = "Iterationen:" };
		Grid.SetRow(label_optimize, 1);
		Grid.SetColumn(label_optimize, 4);
		Children.Add(label_optimize);

		// Stays empty until the first result arrives, after which the idle page sets it to text
		// such as 250 von 1000.
		_text_iterations = new TextControl(_window_context) { Text = "" };
		Grid.SetRow(_text_iterations, 1);
		Grid.SetColumn(_text_iterations, 5);
		Children.Add(_text_iterations);

		var label_show_worse = new TextControl(_window_context) { Text = "Zwischenresultate:" };
		Grid.SetRow(label_show_worse, 0);
		Grid.SetColumn(label_show_worse, 4);
		Children.Add(label_show_worse);

		_checkbox_show_worse = new CheckBoxControl(_window_context) { Checked = false, HorizontalOptions = LayoutOptions.Start };
		_checkbox_show_worse.CheckedChangedCommand = new Command<CheckedChangedEventArgs>(e => {
			_show_worse_results = e.NewValue;
		});
		Grid.SetRow(_checkbox_show_worse, 0);
		Grid.SetColumn(_checkbox_show_worse, 5);
		Children.Add(_checkbox_show_worse);

		_button_stop = new DesktopTextButton(_window_context) { Text = "Stop", ClickedCommand = new Command(() => {
			StopButton_Click();
		})};
		Grid.SetRow(_button_stop, 1);
		Grid.SetColumn(_button_stop, 0);
		Grid.SetColumnSpan(_button_stop, 4);
		Children.Add(_button_stop);
	}


	#endregion




	#region Methods

	private void StopButton_Click()
	{
		// Only sets the static flag on Algo. Switching back to the idle page is left to the end
		// callback passed in StartAlgo.
		Algo.ForceStop = true;
	}

	#endregion
}
