using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Switches the app's time measurements (DK_Benchmark) on or off and writes what was measured
	/// so far to the log.
	/// </summary>
	public sealed class BenchmarkPage : PageControl
	{
		private readonly TextButton _button_toggle;

		public BenchmarkPage(IWindowContext window_context)
			: base(window_context, "#benchmarks")
		{
			_button_toggle = new TextButton(window_context)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ClickedCommand = new Command(() =>
				{
					DK_Benchmark.IsEnabled = !DK_Benchmark.IsEnabled;
					_updateText();
				}),
			};
			_updateText();
			var layout = new StackLayout { Padding = new Thickness(10), Spacing = 10 };
			layout.Children.Add(_button_toggle);
			layout.Children.Add(new TextButton(window_context)
			{
				Text = "#send benchmark log".Translate(),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ClickedCommand = new Command(() => DK_Benchmark.SendLog(nameof(BenchmarkPage))),
			});
			Content = layout;
		}

		private void _updateText()
		{
			_button_toggle.Text = (DK_Benchmark.IsEnabled ? "#stop benchmarks" : "#start benchmarks").Translate();
		}
	}
}
