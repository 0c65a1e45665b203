/*
 * Holds one grid selection as an optional row index and an optional column index, which can be set
 * separately. SetSelectedCell sets both from a clicked cell. MoveX clamps the column to the column
 * count, while MoveY steps by position through the currently rendered rows.
 */
#define HARD_ASSERTS
using ALVITIA.Skia;
using System;
using System.Collections.Immutable;
using Xamarin.Forms;
namespace ALVITIA.Forms
{
  public sealed class DataGridSelection
  {
    private readonly DataGridControl _parent;
    private readonly DataGridRowCollection _rows;
    private readonly DataGridColumnCollection _columns;

    public DataGridSelection(DataGridControl parent, DataGridRowCollection rows, DataGridColumnCollection columns)
    {
      _parent = parent;
      _rows = rows;
      _columns = columns;
    }

    private int? _selected_row_index;

    private int? _selected_column_index;
    public bool GetSelection(out int r, out int c)
    {
      // True only when both indices are set; otherwise r and c come back as 0.
      if (_selected_row_index.HasValue && _selected_column_index.HasValue)
      {
        r = _selected_row_index.Value;
        c = _selected_column_index.Value;
        return true;
      }
      r = 0;
      c = 0;
      return false;
    }
    public bool IsSelectedCell(DataGridRenderedCell rendered_cell)
    {
      // With nothing selected, the lifted nullable comparison is false, so no cell matches.
      return _selected_row_index == rendered_cell.Row.RowIndex && _selected_column_index == rendered_cell.Column.ColumnIndex;
    }
    public bool IsSelectedRow(DataGridRenderedCell rendered_cell)
    {
      return _selected_row_index == rendered_cell.Row.RowIndex;
    }
    public void SetSelectedCell(DataGridRenderedCell rendered_cell)
    {
      _selected_row_index = rendered_cell.Row.RowIndex;
      _selected_column_index = rendered_cell.Column.ColumnIndex;
    }
    public void MoveX(int diff)
    {
      if (_selected_column_index != null)
      {
        // Clamped to the last column, _columns.Count - 1.
        _selected_column_index = global::NumericExtensions.Clamp(_selected_column_index.Value + diff, 0, _columns.Count - 1);
      }
      else
      {
        // The first move picks column 0 whatever diff is.
        _selected_column_index = 0;
      }
    }
    public void MoveY(int diff)
    {
      if (_selected_row_index != null)
      {
        // If the selected row is not among the rendered rows, no iteration matches and the
        // selection stays unchanged.
        int reference_row_index = _selected_row_index.Value;
        ImmutableArray<DataGridRenderedRow> rendered_rows = _rows.GetRowsRendered();
        for (int i = 0; i < rendered_rows.Length; i++)
        {
          if (rendered_rows[i].RowIndex == reference_row_index)
          {
            int move_to_index = i + diff;

            // A target position before the first or past the last rendered row stops at that row.
            if (move_to_index >= 0 && move_to_index < rendered_rows.Length)
            {
              DataGridRenderedRow next_row = rendered_rows[move_to_index];

              _selected_row_index = next_row.RowIndex;
            }
            else
            {
              // Example: rendered RowIndex values 4, 7, 9 with 7 selected (position 1). A diff of
              // +5 reaches position 6, past the end, so row 9 is chosen. A diff of -3 reaches -2,
              // so row 4 is chosen.
              _selected_row_index = rendered_rows[move_to_index < 0 ? 0 : rendered_rows.Length - 1].RowIndex;
            }
          }
        }
      }
      else
      {
        // Picks the first rendered row, or 0 when no row is rendered.
        _selected_row_index = _rows.GetRowsRendered().FirstOrDefault()?.RowIndex ?? 0;
      }
    }
  }
}
