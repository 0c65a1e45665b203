/*
 * Builds the welcome view of the tour planner as a centered grid with two labeled pairs of
 * buttons: one pair for plans and one for master data. The buttons hold no logic of their own.
 * Their commands call OnMenuPlanCreate, OnMenuPlanLoad or OnMasterdataDensityShow on the
 * TourplannerMainControl passed in, so that control does the real work.
 */
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Tours;
using ALVITIA.Standard.Tours.UI;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
{
  public sealed class WelcomeTabView : Grid
  {
    private readonly IWindowContext _window_context;
    private readonly TourplannerMainControl _parent;
    private readonly DesktopTabControl _tabcontrol;

    private readonly TextButton _button_plan_create;
    private readonly TextButton _button_plan_load;
    private readonly TextButton _button_users;
    private readonly TextButton _button_density;

    public WelcomeTabView(IWindowContext window_context, TourplannerMainControl parent, DesktopTabControl tabcontrol)
    {
      _window_context = window_context;
      _parent = parent;
      _tabcontrol = tabcontrol;

      // Rows 0 and 8 are star-sized and share the leftover height, which centers the content
      // vertically. Row 1 holds the intro label, row 3 the plan buttons, row 5 the master-data
      // label and row 7 the master-data buttons. The fixed rows 2, 4 and 6 (10, 20 and 10 units)
      // are gaps, and the button rows are 32 units high.
      RowDefinitions.Add(new RowDefinition()
      {
        Height = new GridLength(1, GridUnitType.Star)
      });
      RowDefinitions.Add(new RowDefinition()
      {
        Height = GridLength.Auto
      });
      RowDefinitions.Add(new RowDefinition()
      {
        Height = new GridLength(10, GridUnitType.Absolute)
      });
      RowDefinitions.Add(new RowDefinition()
      {
        Height = new GridLength(32, GridUnitType.Absolute)
      });
      RowDefinitions.Add(new RowDefinition()
      {
        Height = new GridLength(20, GridUnitType.Absolute)
      });
      RowDefinitions.Add(new RowDefinition()
      {
        Height = GridLength.Auto
      });
      RowDefinitions.Add(new RowDefinition()
      {
        Height = new GridLength(10, GridUnitType.Absolute)
      });
      RowDefinitions.Add(new RowDefinition()
      {
        Height =  new GridLength(32, GridUnitType.Absolute)
      });
      RowDefinitions.Add(new RowDefinition()
      {
        Height = new GridLength(1, GridUnitType.Star)
      });

      // Columns 0 and 4 are star spacers that center the content horizontally. Columns 1 and 3
      // size to the 200-wide buttons, and column 2 is a 10-unit gap between them.
      ColumnDefinitions.Add(new ColumnDefinition()
      {
        Width = new GridLength(1, GridUnitType.Star)
      });
      ColumnDefinitions.Add(new ColumnDefinition()
      {
        Width = GridLength.Auto
      });
      ColumnDefinitions.Add(new ColumnDefinition()
      {
        Width = new GridLength(10, GridUnitType.Absolute)
      });
      ColumnDefinitions.Add(new ColumnDefinition()
      {
        Width = GridLength.Auto
      });
      ColumnDefinitions.Add(new ColumnDefinition()
      {
        Width = new GridLength(1, GridUnitType.Star)
      });

      var label_intro = new TextControl(_window_context)
      {
        Text = "Wählen Sie eine Option aus, um mit der Tourenplanung zu beginnen:"
      };
      Grid.SetRow(label_intro, 1);
      Grid.SetColumn(label_intro, 1);
      // Spanning columns 1 to 3 lets the label run across both buttons and the gap between them.
      Grid.SetColumnSpan(label_intro, 3);

      var label_masterdata = new TextControl(_window_context)
      {
        Text = "Stammdaten anzeigen:"
      };
      Grid.SetRow(label_masterdata, 5);
      Grid.SetColumn(label_masterdata, 1);
      Grid.SetColumnSpan(label_masterdata, 3);

      _button_plan_create = new TextButton(_window_context)
      {
        Text = "Neue Planung erstellen",
        WidthRequest = 200,
        ClickedCommand = new Command(() =>
        {
          _parent.OnMenuPlanCreate();
        })
      };
      Grid.SetRow(_button_plan_create, 3);
      Grid.SetColumn(_button_plan_create, 1);

      _button_plan_load = new TextButton(_window_context)
      {
        Text = "Planung öffnen",
        WidthRequest = 200,
        ClickedCommand = new Command(() =>
        {
          _parent.OnMenuPlanLoad();
        })
      };
      Grid.SetRow(_button_plan_load, 3);
      Grid.SetColumn(_button_plan_load, 3);

      _button_users = new TextButton(_window_context)
      {
        Text = "Benutzer und Touren",
        WidthRequest = 200,
        ClickedCommand = new Command(() =>
        {
        })
      };
      Grid.SetRow(_button_users, 7);
      Grid.SetColumn(_button_users, 1);

      _button_density = new TextButton(_window_context)
      {
        Text = "Shop-Dichte (global)",
        WidthRequest = 200,
        ClickedCommand = new Command(() =>
        {
          _parent.OnMasterdataDensityShow();
        })
      };
      Grid.SetRow(_button_density, 7);
      Grid.SetColumn(_button_density, 3);

      Children.Add(label_intro);
      Children.Add(label_masterdata);
      // Grid placement was set above with Grid.SetRow and Grid.SetColumn, so the order of adding
      // only affects z-order and not position.
      Children.Add(_button_plan_create);
      Children.Add(_button_plan_load);
      Children.Add(_button_users);
      Children.Add(_button_density);
    }
  }
}
