/*
 * Offers one button that opens the tour-shop assignment import assistant for the current context.
 * The star-sized rows and columns around a fixed 300 by 24 cell keep the button centred at any
 * view size.
 */
namespace ALVITIA.Retail.Tourplanner.Pages;

using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

public sealed class RolloutImportView : RolloutBaseView
{
	#region Members

	private readonly RolloutRightView _parent;

	#endregion




	#region Constructor

	public RolloutImportView(IWindowContext window_context, RolloutRightView parent, TourplannerContext context)
		: base(window_context, context)
	{
		_parent = parent;

		Padding = 5;
		RowSpacing = 5;
		RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
		RowDefinitions.Add(new RowDefinition { Height = new GridLength(24, GridUnitType.Absolute) });
		RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
		ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
		ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(300, GridUnitType.Absolute) });
		ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

		// The command awaits StartAsync, so any step added after it in this lambda runs only once
		// that task completes.
		var button = new TextButton(_window_context) { Text = "Import Tour-Shop-Zuordnungen", ClickedCommand = new Command(async () => {
			await _onButtonImportAssignmentsAsync();
		})};
		Grid.SetRow(button, 1);
		Grid.SetColumn(button, 1);
		Children.Add(button);
	}


	#endregion




	#region Methods

	private async Task _onButtonImportAssignmentsAsync()
	{
		// A new assistant is created on each click, so no import state carries over between
		// clicks.
		var assistant = new AssignmentImportAssistant(_window_context, _context);
		await AssistantDesktopWindowHandler.StartAsync(this, assistant);
	}

	#endregion
}
