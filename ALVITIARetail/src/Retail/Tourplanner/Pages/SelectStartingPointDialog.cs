/*
 * Two pickers that show a rollout's starting points or tours from a TourplannerContext in a
 * read-only data grid sorted by title, and pass the double-clicked entry back to the caller. The
 * static Open method builds the dialog, wraps the caller's callback in SelectedCommand and queues
 * the dialog to open on the main thread through the window's navigation. In test mode Open returns
 * before any dialog is built. The constructor registers the columns and then calls RebuildGrid,
 * which wraps each raw entry in a grid model. A double-click runs SelectedCommand with the row's
 * underlying object and then closes the dialog.
 */
using System;
using System.Linq;

using Xamarin.Forms;

using ALVITIA.Models;

using ALVITIA.Forms;

namespace ALVITIA.Retail.Tourplanner.Pages
  {
  public sealed class SelectStartingpointDialog : DialogControl, IPermissionsDisable

    {
    private readonly TourplannerContext   _context;
    private readonly Models.PreloadData         _global_data;
    private readonly DataGridControl            _datagrid;

    /// <summary>
    /// Set by Open. If it stays null, a double-click only closes the dialog and selects nothing.
    /// </summary>
    public Command <RolloutStartingpoint>       SelectedCommand;


    public SelectStartingpointDialog (IWindowContext window_context,
                                      TourplannerContext   context,
                                      Models.PreloadData         global_data) : base (window_context, "Startpunkt auswählen")
      {
      _context      = context;
      _global_data  = global_data;
       
      Padding         = 5;
      DialogPlacement = DialogPlacement.Auto;
      WidthRequest    = 500;
      HeightRequest   = 700;
      
      // The double-click payload is cast straight to GridModelStartingpoint. A null payload passes
      // the cast and is handled in _onDoubleClick, but an object of any other type throws
      // InvalidCastException.
      _datagrid                   = new DataGridControl (window_context)

        {
        CommandDoubleClick          = new Command<Object> (o =>
          {
          _onDoubleClick ((GridModelStartingpoint)o);
          })
        };

      Grid.SetRow (_datagrid,0);
      Grid.SetColumn (_datagrid,0);
      Grid.SetColumnSpan (_datagrid,2);

      Content = _datagrid; 

      DataGridColumnCollection dataColumns = _datagrid.Columns;
      DataGridTextColumn column;

      // The cell colour comes from the row's map colour. The Count footer renders the row count
      // into the format, so 12 rows show as "12 Tour-Namen".
      column = new DataGridTextColumn
        {
        Header                      = new String [] { "Daten zur Tour", "Tour-Name" },
        PropertyValue               = new DataGridPropertyAccess <String,GridModelStartingpoint>
          {
          Load                      = o => o.GetTourTitle().Text
          },
        PropertyBackgroundColor      = new DataGridReadonlyPropertyAccess <Color,GridModelStartingpoint>
          {
          Load                      = o => o.GetMapColor()
          },
        Width                       = 100,
        Footer                      = (new DataGridFooterDefinition [] { new DataGridFooterDefinition { Type = DataGridFooterType.Count, Format = "{0} Tour-Namen" } }),
        IsReadonly                  = true
        };

      dataColumns.Add (column);


      column = new DataGridTextColumn
        {
        Header                      = new String [] { "Daten zur Tour", "Kandidat" },
        PropertyValue               = new DataGridPropertyAccess <String,GridModelStartingpoint>
          {
          Load                      = o => o.GetTourUserName (TourplannerTourUserKind.Candidate),
          },
        Width                       = 100,
        Footer                      = (new DataGridFooterDefinition [] { new DataGridFooterDefinition { Type = DataGridFooterType.Count, Format = "{0} Benutzer" } }),
        IsReadonly                  = true
        };

      dataColumns.Add (column);


      column = new DataGridTextColumn
        {
        Header                      = new String [] { "Daten zur Tour", "Team" },
        PropertyValue               = new DataGridPropertyAccess <String,GridModelStartingpoint>
          {
          Load                      = o => o.GetTourTeamNameAsString()
          },
        Width                       = 50,
        Footer                      = (new DataGridFooterDefinition [] { new DataGridFooterDefinition { Type = DataGridFooterType.Count, Format = "{0} Teams" } }),
        IsReadonly                  = true
        };

      dataColumns.Add (column);


      // SetZip receives the constructor's global_data parameter. A cell is flagged invalid
      // whenever the row reports that its home location is not valid, whatever the zip text is.
      column = new DataGridTextColumn
        {
        Header                      = new String [] { "Daten zur Tour", "PLZ" },
        PropertyValue               = new DataGridPropertyAccess <String,GridModelStartingpoint>
          {
          Load                      = o => o.GetZip(),
          Store                     = (o, v) => o.SetZip (v, global_data)
          },
        PropertyIsInvalid           = new DataGridReadonlyPropertyAccess <Boolean,GridModelStartingpoint>
          {
          Load                      = o => !o.GetIsHomeLocationValid()
          },
        Width                       = 50,
        IsReadonly                  = true
       };

      dataColumns.Add (column);


      column = new DataGridTextColumn
        {
        Header                      = new String [] { "Daten zur Tour", "Erster Tag" },
        PropertyValue               = new DataGridPropertyAccess <String,GridModelStartingpoint>
          {
          Load                      = o => o.GetDayStart (),
          Store                     = (o, v) => o.SetDayStart(v)
          },
        Width                       = 55 ,
        IsReadonly                  = true
        };

      dataColumns.Add (column);


      column = new DataGridTextColumn
        {
        Header                      = new String [] { "Daten zur Tour", "Anzahl Tage" },
        PropertyValue               = new DataGridPropertyAccess <String,GridModelStartingpoint>
          {
          Load                      = o => o.GetDayCount(),
          Store                     = (o, v) => o.SetDayCount (v)
          },
        Width                       = 50,
        IsReadonly                  = true
        };

      dataColumns.Add (column);

    
      // The edited value and the shown text come from separate accessors. The radius text in the
      // cell can therefore differ from the string that GetHomeRadius returns and SetHomeRadius
      // accepts.
      column = new DataGridTextColumn
        {
        Header                      = new String [] { "Daten zur Tour", "Radius" },
        PropertyValue               = new DataGridPropertyAccess <String,GridModelStartingpoint>
          {
          Load                      = o => o.GetHomeRadius (),
          Store                     = (o, v) => o.SetHomeRadius (v)
          },
        PropertyValueForDisplay     = new DataGridReadonlyPropertyAccess <String,GridModelStartingpoint>
          {
          Load                      = o => o.GetHomeRadiusForDisplay ()
          },
        Width                       = 60,
        IsReadonly                  = true
        };

      dataColumns.Add (column);


      // Rows are loaded only after every column has been added, so the first data source is bound
      // against the full column set.
      RebuildGrid();
      }

    public void RebuildGrid()
      {
      // Sorts by TourTitle using the default string comparer, so titles "Nord" and "Mitte" list as
      // Mitte, then Nord. The Select is lazy, so a grid model is created for each starting point
      // only when the grid enumerates the source. Calling this again builds a fresh set of models.
      _datagrid.SetDataSource (_context.Rollout.Startingpoints.EnumerateRaw().OrderBy (t => t.TourTitle).Select (t => new GridModelStartingpoint (_window_context, t)));
      }

    public void UpdateGrid()
      {
      // Re-reads cell values on the existing rows, reapplies filters to those values and then
      // redraws. SetDataSource is not called, so the set of row models from the last RebuildGrid
      // is kept.
      _datagrid.Rows.UpdateValues();
      _datagrid.Rows.UpdateFilters();
      _datagrid.Rows.Refresh();
      }

    /// <summary>
    /// The dialog closes even when the model is null or no command is set. The command receives the
    /// model's ViewModelContext, not the grid model itself.
    /// </summary>
    private void _onDoubleClick (GridModelStartingpoint  tour_model)
      {
      if (tour_model != null)
        SelectedCommand?.Execute (tour_model.ViewModelContext);

      CloseDialog ();
      }

    /// <summary>
    /// Returns right away. The dialog appears later on the main thread, and send_selected runs only
    /// if the user double-clicks a row.
    /// </summary>
    public static void Open (IWindowContext window_context, TourplannerContext context, Models.PreloadData global_data, Action <RolloutStartingpoint> send_selected)
      {
      // In test mode no dialog is created and send_selected is never invoked.
      if (global::Platform.TestMode)
        {
        send_selected = Events.Empty;
        return;
        }

      SelectStartingpointDialog dialog = new SelectStartingpointDialog (window_context, context, global_data);

      // Wrapping the callback lets _onDoubleClick stay unaware of the caller. The dialog holds the
      // only reference to send_selected.
      dialog.SelectedCommand = new Command <RolloutStartingpoint> (t =>
        {
        send_selected (t);
        });

      // Queuing on the main thread lets Open be called from a background thread. Because
      // navigation happens later, Open has already returned by the time the dialog is shown.
      Device.BeginInvokeOnMainThread (() => window_context.GetNavigation().OpenDialog (dialog));
      }
    }



  /// <summary>
  /// Follows the same pattern as the starting-point picker, but lists the rollout's tours with
  /// three read-only columns and needs no preload data.
  /// </summary>
  public sealed class SelectTourDialog : DialogControl, IPermissionsDisable

    {
    private readonly TourplannerContext   _context;
    private readonly DataGridControl            _datagrid;

    public Command <RolloutTour>                SelectedCommand;


    /// <summary>
    /// The tour columns have only Load accessors, so this grid has no Store paths at all.
    /// </summary>
    public SelectTourDialog (IWindowContext window_context,
                             TourplannerContext   context) : base (window_context, "Tour auswählen")
      {
      _context        = context;
       
      Padding         = 5;
      DialogPlacement = DialogPlacement.Auto;
      WidthRequest    = 500;
      HeightRequest   = 700;
      
      _datagrid                   = new DataGridControl (window_context)

        {
        CommandDoubleClick          = new Command<Object> (o =>
          {
          // As in the starting-point dialog, a null payload reaches _onDoubleClick unchanged,
          // while an object of another type throws on this cast.
          _onDoubleClick ((GridModelTour)o);
          })
        };

      Grid.SetRow (_datagrid,0);
      Grid.SetColumn (_datagrid,0);
      Grid.SetColumnSpan (_datagrid,2);

      Content = _datagrid; 

      DataGridColumnCollection dataColumns = _datagrid.Columns;
      DataGridTextColumn column;

      column = new DataGridTextColumn
        {
        Header                      = new String [] { "Daten zur Tour", "Tour-Name" },
        PropertyValue               = new DataGridPropertyAccess <String,GridModelTour>
          {
          Load                      = o => o.GetTitle()
          },
        PropertyBackgroundColor      = new DataGridReadonlyPropertyAccess <Color,GridModelTour>
          {
          Load                      = o => o.GetMapColor()
          },
        Width                       = 100,
        Footer                      = (new DataGridFooterDefinition [] { new DataGridFooterDefinition { Type = DataGridFooterType.Count, Format = "{0} Tour-Namen" } }),
        IsReadonly                  = true
        };

      dataColumns.Add (column);


      column = new DataGridTextColumn
        {
        Header                      = new String [] { "Daten zur Tour", "Kandidat" },
        PropertyValue               = new DataGridPropertyAccess <String,GridModelTour>
          {
          Load                      = o => o.GetUserName (TourplannerTourUserKind.Candidate),
          },
        Width                       = 100,
        Footer                      = (new DataGridFooterDefinition [] { new DataGridFooterDefinition { Type = DataGridFooterType.Count, Format = "{0} Benutzer" } }),
        IsReadonly                  = true
        };

      dataColumns.Add (column);


      column = new DataGridTextColumn
        {
        Header                      = new String [] { "Daten zur Tour", "Team" },
        PropertyValue               = new DataGridPropertyAccess <String,GridModelTour>
          {
          Load                      = o => o.GetTeamNameAsString()
          },
        Width                       = 50,
        Footer                      = (new DataGridFooterDefinition [] { new DataGridFooterDefinition { Type = DataGridFooterType.Count, Format = "{0} Teams" } }),
        IsReadonly                  = true
        };

      dataColumns.Add (column);

      RebuildGrid();
      }

    public void RebuildGrid()
      {
      // Orders tours by Title and lazily wraps each tour in a GridModelTour. Calling this again
      // replaces every row model.
      _datagrid.SetDataSource (_context.Rollout.Tours.EnumerateRaw().OrderBy (t => t.Title).Select (t => new GridModelTour (_window_context, t))); 
      }

    public void UpdateGrid()
      {
      // Refreshes the values and filters of the current rows without re-reading the rollout's tour
      // list.
      _datagrid.Rows.UpdateValues();
      _datagrid.Rows.UpdateFilters();
      _datagrid.Rows.Refresh();
      }

    private void _onDoubleClick (GridModelTour  tour_model)
      {
      // Hands over the RolloutTour behind the row, then closes the dialog whether or not anything
      // was selected.
      if (tour_model != null)
        SelectedCommand?.Execute (tour_model.ViewModelContext);

      CloseDialog ();
      }

    public static void Open (IWindowContext window_context, TourplannerContext context, Action <RolloutTour> send_selected)
      {
      // In test mode Open returns without building the dialog, and the callback is never called.
      if (global::Platform.TestMode)
        {
        send_selected = Events.Empty;
        return;
        }

      SelectTourDialog dialog = new SelectTourDialog (window_context, context);

      dialog.SelectedCommand = new Command <RolloutTour> (t =>
        {
        send_selected (t);
        });

      // The dialog is queued for the main thread, so it opens after Open has returned.
      Device.BeginInvokeOnMainThread (() => window_context.GetNavigation().OpenDialog (dialog));
      }
    }
  }
