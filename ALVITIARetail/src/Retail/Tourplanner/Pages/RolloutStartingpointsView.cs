/*
 * Shows a rollout's starting points as an editable grid tab, with a button underneath that adds a
 * new starting point. Each row wraps one starting point in a GridModelStartingpoint, and each
 * column reads and writes it through Load/Store lambdas. The tour column opens a searchable popup
 * that reassigns the row's tour. RebuildGrid replaces every row model, and UpdateGrid only
 * re-reads the existing rows. Adding a starting point changes only the rollout model and then asks
 * for the grids, team data, assignments and map to be redone through special events, so this grid
 * is not refreshed directly.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;

using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail.Tourplanner.Pages
{
  /// <summary>
  /// A grid-based tab view that uses the base view's _context and _window_context for the rollout
  /// data and the window.
  /// </summary>
  public sealed class RolloutStartingpointsView : RolloutBaseView, IDesktopTabContentControl
  {
    /// <summary>
    /// Used to reach the RolloutView, both for opening the tour dialog and for the GlobalData
    /// needed when a zip code is stored.
    /// </summary>
    private readonly RolloutRightView _parent;
    private readonly DataGridControl _datagrid;


    public RolloutStartingpointsView( IWindowContext window_context, RolloutRightView parent, TourplannerContext context )
      : base( window_context, context )
    {
      _parent = parent;

      // Row 0 stretches to hold the grid and row 1 is a fixed 24-unit strip for the button. Column
      // 0 is 150 units wide for the button, and column 1 takes the rest.
      Padding = 5;
      RowSpacing = 5;

      RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Star ) } );
      RowDefinitions.Add( new RowDefinition { Height = new GridLength( 24, GridUnitType.Absolute ) } );

      ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 150, GridUnitType.Absolute ) } );
      ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );

      // ..........................................................
      _datagrid = new DataGridControl( window_context )
      {
        Margin = 0,
      };
      // The grid sits in row 0 and spans both columns, so it uses the full width above the button
      // strip.
      Grid.SetRow( _datagrid, 0 );
      Grid.SetColumn( _datagrid, 0 );
      Grid.SetColumnSpan( _datagrid, 2 );
      Children.Add( _datagrid );

      // Visibility toggle. Like the other checkbox columns, it moves its value as a string, and
      // its FlagItemCount filter offers the set-all-true and set-all-false entries.
      _datagrid.Columns.Add( new DataGridCheckboxColumn
      {
        Header = new[] { "Sichtbar" },
        Filter = new DataGridFilterDefinition[] { new DataGridFilterDefinition { Type = DataGridFilterType.FlagItemCount, TextItemSetAllTrue = "Touren auf der Karte anzeigen", TextItemSetAllFalse = "Touren nicht auf der Karte anzeigen" } },
        Footer = new DataGridFooterDefinition[] { new DataGridFooterDefinition { Type = DataGridFooterType.FlagItemCount, Format = "{0} / {1}" } },
        PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetIsSelected(), Store = ( o, v ) => o.SetIsSelected( v ) },
        FontIconCheckboxTrue = AssetsSyvonex.FONT_ICON_VISIBILITY_CHECKBOX,
        FontIconCheckboxFalse = AssetsSyvonex.FONT_ICON_VISIBILITY_OFF_CHECKBOX,
        HeaderTooltipText = "Sichtbarkeit der Tour auf der Karte",
        Width = 55,
      } );

      // An edit icon whose command opens the tour dialog for this row's tour. A new Command is
      // built on each load and captures that row.
      _datagrid.Columns.Add( new DataGridImageColumn
      {
        Header = new[] { "Daten zum Startpunkt", "Tour" },
        Filter = new DataGridFilterDefinition[] { new DataGridFilterDefinition { Type = DataGridFilterType.Clear } },
        PropertyImage = new DataGridBasePropertyAccess<ImageResource, GridModelStartingpoint> { Load = o => AssetsForms.IMAGE_APPLICATION_FORM_EDIT },
        PropertyCommand = new DataGridBasePropertyAccess<Command, GridModelStartingpoint> { Load = o => new Command( () => _parent.RolloutView.OpenTourDialog( o.ViewModelContext.GetTour() ) ) },
        UseOriginalSize = true,
        Width = 28,
      } );

      // Shows the tour title on the tour's map colour. Editing opens a select popup that lists
      // tours and writes the chosen one back to the row.
      _datagrid.Columns.Add( new DataGridPopupColumn
      {
        Header = new[] { "Daten zum Startpunkt", "Tour" },
        Footer = new DataGridFooterDefinition[] { new DataGridFooterDefinition { Type = DataGridFooterType.ItemCount, Format = "{0} Touren" } },
        PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetTourTitle().Text },
        PropertyBackgroundColor = new DataGridReadonlyPropertyAccess<Color, GridModelStartingpoint> { Load = o => o.GetMapColor() },
        Width = 120,
        HeaderTooltipText = "Zu welcher Tour gehört dieser Startpunkt?",
        PropertyPopupControl = new DataGridSelectControl.Factory( config =>
        {
          // Runs with the popup's current text (e.Text) and rebuilds the popup's own grid from
          // every raw tour in the rollout.
          config.UpdateCommand = new Command<DataGridPopupUpdateEventArgs>( e =>
          {
            var all_rollout_tours = context.Rollout.Tours.EnumerateRaw();

            Log.Debug( "filter by: " + e.Text );

            // filter

            var words = e.Text.Split( new char[] { ' ', ',', '.', ';' }, StringSplitOptions.RemoveEmptyEntries );

            // The text is split on space, comma, period and semicolon, and empty pieces are
            // dropped, so input such as " ,;" yields no words and falls through to the unfiltered
            // list.
            IEnumerable<RolloutTour> filtered_tours;
            if ( words.Length > 0 )
            {
              // A tour matches only if every word occurs somewhere in its title, ignoring case.
              // These queries are deferred, so all_matching is evaluated again by each partition
              // below.
              var all_matching=all_rollout_tours.Where( o => words.All( word => o.Title.IndexOf(word,StringComparison.OrdinalIgnoreCase)>=0 ) );
              // Matches whose title starts with at least one word come first, followed by the
              // remaining matches picked out by the None test. StartsWith here is case-sensitive,
              // unlike the containment test. For example, typing "Nord" puts "Nord West" in the
              // first group and "West Nord" in the second, and typing "nord" puts both in the
              // second.
              var best_matching_1 = all_matching.Where( o => words.Any( word => o.Title.StartsWith(word) ) );
              var best_matching_2 = all_matching.Where( o => words.None( word => o.Title.StartsWith( word ) ) );
              filtered_tours = best_matching_1.Concat( best_matching_2 );
            }
            else
            {
              filtered_tours = all_rollout_tours;
            }

            // The list is capped after ordering, so the 20 slots go to prefix matches first.
            filtered_tours = filtered_tours.Take(20);

            // rebuild grid

            config.Grid.SetDataSource( filtered_tours.Select( t => new GridModelTour( window_context, t ) ) );
          } );

          // Spalten erstellen

          config.Grid.Columns.Add( new DataGridTextColumn
          {
            Header = Array.Empty<string>(),
            Filter = Array.Empty<DataGridFilterDefinition>(),
            PropertyValue = new DataGridPropertyAccess<string, GridModelTour> { Load = o => o.GetTitle() },
            IsReadonly = true,
            Width = 345,
          } );

          // Rückübergabe der Auswahl angeben

          config.SelectCommand = new Command<( object, object )>( tuple =>
          {
            // The tuple holds the edited row and the picked item. If either is not of the expected
            // model type, the selection is ignored and the row keeps its tour.
            var row = tuple.Item1 as GridModelStartingpoint;
            if ( row != null )
            {
              var value = tuple.Item2 as GridModelTour;
              if ( value != null )
              {
                row.SetTourId( value.GetId() );
              }
            }
          } );
        } ),
      } );

      // Read-only team name of the row's tour.
      _datagrid.Columns.Add( new DataGridTextColumn
      {
        Header = new[] { "Daten zum Startpunkt", "Team" },
        Footer = new DataGridFooterDefinition[] { new DataGridFooterDefinition { Type = DataGridFooterType.ItemCount, Format = "{0} Teams" } },
        PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetTourTeamNameAsString() },
        Width = 50,
        IsReadonly = true,
      } );

      // Storing a zip code also passes the rollout's GlobalData. The cell is flagged invalid
      // whenever the starting point's home location is not valid.
      _datagrid.Columns.Add( new DataGridTextColumn
      {
        Header = new[] { "Daten zum Startpunkt", "PLZ" },
        PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetZip(), Store = ( o, v ) => o.SetZip( v, _parent.RolloutView.GlobalData ) },
        PropertyIsInvalid = new DataGridReadonlyPropertyAccess<bool, GridModelStartingpoint> { Load = o => !o.GetIsHomeLocationValid() },
        Width = 50,
      } );

      // Lock toggle. The set-all filter entries ask for confirmation before locking or unlocking
      // every tour.
      _datagrid.Columns.Add( new DataGridCheckboxColumn
      {
        Header = new[] { "Daten zum Startpunkt", "Sperre" },
        Filter = new DataGridFilterDefinition[] { new DataGridFilterDefinition { Type = DataGridFilterType.FlagItemCount, TextItemSetAllTrue = "Alle Touren sperren", TextItemSetAllFalse = "Keine Touren sperren", TextConfirmSetAllTrue = "Wollen Sie wirklich alle Touren sperren?", TextConfirmSetAllFalse = "Wollen Sie wirklich die Sperrung von allen Touren entfernen?" } },
        Footer = new DataGridFooterDefinition[] { new DataGridFooterDefinition { Type = DataGridFooterType.FlagItemCount, Format = "{0} / {1}" } },
        PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetIsLocked(), Store = ( o, v ) => o.SetIsLocked( v ) },
        FontIconCheckboxTrue = AssetsSyvonex.FONT_ICON_LOCK_CHECKBOX,
        FontIconCheckboxFalse = AssetsSyvonex.FONT_ICON_LOCK_OPEN_CHECKBOX,
        HeaderTooltipText = "Wenn die Tour gesperrt ist, \ndann wird sie nicht mehr von der 'Automatischen Planung' verändert.",
        Width = 50,
      } );

      _datagrid.Columns.Add( new DataGridCheckboxColumn
      {
        Header = new[] { "Daten zum Startpunkt", "Heimfahrer" },
        Filter = new DataGridFilterDefinition[] { new DataGridFilterDefinition { Type = DataGridFilterType.FlagItemCount, TextItemSetAllTrue = "Alle als Heimfahrer markieren", TextItemSetAllFalse = "Keine als Heimfahrer markieren", TextConfirmSetAllTrue = "Wollen Sie wirklich alle Touren als Heimfahrer markieren?", TextConfirmSetAllFalse = "Wollen Sie wirklich die Markierung als Heimfahrer von allen Touren entfernen?" } },
        Footer = new DataGridFooterDefinition[] { new DataGridFooterDefinition { Type = DataGridFooterType.FlagItemCount, Format = "{0} / {1}" } },
        PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetDrivesHome(), Store = ( o, v ) => o.SetDrivesHome( v ) },
        FontIconCheckboxTrue = AssetsSyvonex.FONT_ICON_HOTEL_CHECKBOX,
        FontIconCheckboxFalse = AssetsSyvonex.FONT_ICON_TIMELINE_CHECKBOX,
        Width = 50,
      } );

      _datagrid.Columns.Add( new DataGridTextColumn
      {
        Header = new[] { "Daten zum Startpunkt", "1. Tag" },
        PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetDayStart(), Store = ( o, v ) => o.SetDayStart( v ) },
        Width = 55,
      } );

      _datagrid.Columns.Add( new DataGridTextColumn
      {
        Header = new[] { "Daten zum Startpunkt", "Anz.Tage" },
        PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetDayCount(), Store = ( o, v ) => o.SetDayCount( v ) },
        Width = 50,
      } );

      // Editing uses the raw radius value, and the cell displays GetHomeRadiusForDisplay instead.
      _datagrid.Columns.Add( new DataGridTextColumn
      {
        Header = new[] { "Daten zum Startpunkt", "Radius" },
        PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetHomeRadius(), Store = ( o, v ) => o.SetHomeRadius( v ) },
        PropertyValueForDisplay = new DataGridReadonlyPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetHomeRadiusForDisplay() },
        Width = 60,
      } );

      // ..........................................................
      _datagrid.Columns.Add( new DataGridTextColumn
      {
        Header = new[] { "Ergebnis", "Shops" },
        PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetResultShopCountForDisplay() },
        Width = 50,
        IsReadonly = true,
      } );

      // Result columns are read-only and show values computed for the starting point.
      _datagrid.Columns.Add( new DataGridTextColumn
      {
        Header = new[] { "Ergebnis", "Strecke" },
        PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetResultKilometerForDisplay() },
        Width = 80,
        IsReadonly = true,
      } );

      _datagrid.Columns.Add( new DataGridTextColumn
      {
        Header = new[] { "Ergebnis", "fertig nach" },
        PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetResultDayCountForDisplay() },
        Width = 80,
        IsReadonly = true,
      } );

      _datagrid.Columns.Add( new DataGridTextColumn
      {
        Header = new[] { "Ergebnis", "Startpunkt" },
        PropertyValue = new DataGridPropertyAccess<string, GridModelStartingpoint> { Load = o => o.GetHomeLocationForDisplay() },
        Width = 80,
        IsReadonly = true,
      } );


      // ..........................................................
      var button_insert_entry = new TextButton( window_context )
      {
        Text = "Neue Tour",
        ClickedCommand = new Command( _onButtonInsertEntry ),
      };
      // The button takes row 1 and only the 150-unit first column.
      Grid.SetRow( button_insert_entry, 1 );
      Grid.SetColumn( button_insert_entry, 0 );
      Children.Add( button_insert_entry );

      // ..........................................................


      RebuildGrid();
    }

    /// <summary>
    /// Creates a starting point for the current rollout and adds it to the model. The special
    /// events that follow request rebuilds of the tour and starting-point grids, of the team and
    /// assignment data, and invalidation of the map.
    /// </summary>
    private void _onButtonInsertEntry()
    {
      var new_startingpoint = RolloutStartingpoint.Create( _context.Rollout );
      _context.Rollout.Startingpoints.AddStartingpoint( new_startingpoint );
      _context.Rollout.SendSpecialEvent( RolloutSpecialEvent.COMMAND_GRID_TOUR_REBUILD );
      _context.Rollout.SendSpecialEvent( RolloutSpecialEvent.COMMAND_GRID_STARTINGPOINT_REBUILD );
      _context.Rollout.SendSpecialEvent( RolloutSpecialEvent.COMMAND_DATA_TEAM_REBUILD ); // alle Teams neu ermitteln
      _context.Rollout.SendSpecialEvent( RolloutSpecialEvent.COMMAND_DATA_ASSIGNMENT_REBUILD ); // alle Tourzuteilungen neu ermitteln
      _context.Rollout.SendSpecialEvent( RolloutSpecialEvent.COMMAND_INVALIDATE_MAP ); // die Karteninhalte ungültig machen
    }

    /// <summary>
    /// Replaces all rows with fresh models built from the raw starting points. Sorting by title
    /// length and then by title puts numbered titles in numeric order, so "Tour 2" (6 characters)
    /// comes before "Tour 10" (7 characters).
    /// </summary>
    public void RebuildGrid()
    {
      _datagrid.SetDataSource( from t in _context.Rollout.Startingpoints.EnumerateRaw().OrderBy( t => t.TourTitle.Length ).ThenBy( t => t.TourTitle )
                               select new GridModelStartingpoint( _window_context, t ) );
    }

    /// <summary>
    /// Keeps the current row models and re-reads their values, re-applies filters, then refreshes
    /// the display. Rows for starting points added or removed since the last RebuildGrid are not
    /// picked up.
    /// </summary>
    public void UpdateGrid()
    {
      _datagrid.Rows.UpdateValues();
      _datagrid.Rows.UpdateFilters();
      _datagrid.Rows.Refresh();
    }

    #region IDesktopTabContentControl ..............................................................

    /// <summary>
    /// Each time the tab is shown, the rows are rebuilt so the grid reflects the current set of
    /// starting points.
    /// </summary>
    void IDesktopTabContentControl.SendTabShown( DesktopTabItem item, DesktopTabControl tabcontrol )
    {
      RebuildGrid();
    }

    /// <summary>
    /// Nothing is released or saved when the tab is hidden.
    /// </summary>
    void IDesktopTabContentControl.SendTabHidden( DesktopTabItem item, DesktopTabControl tabcontrol )
    {
    }

    #endregion
  }
}
