/*
 * A filter row that creates one filter cell per rendered column, in the given order, so a cell's
 * position equals its column's index in the passed array. Both cell lookups and the base class's
 * cell enumeration read this same array.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class DataGridFilterRow : DataGridCaptionRow
	{
		private readonly ImmutableArray<DataGridFilterCell> _filter_cells = ImmutableArray<DataGridFilterCell>.Empty;

		public DataGridFilterRow(DataGridControl parent, IDataGridCaptionRowCollection caption_row_collection, int filter_row_index, ImmutableArray<DataGridRenderedColumn> columns) : base(parent, caption_row_collection, filter_row_index)
		{
			_filter_cells = columns.Select(c => new DataGridFilterCell(_parent, this, c)).ToImmutableArray();
		}

		public ImmutableArray<DataGridFilterCell> GetFilterCells()
		{
			return _filter_cells;
		}
		public override DataGridCaptionCell GetCaptionCell(int column_index)
		{
			// Indexes below 0 or at or past the cell count return null rather than throwing.
			if (column_index >= 0)
			{
				if (column_index < _filter_cells.Length)
				{
					return _filter_cells[column_index];
				}
			}
			return null;
		}

		protected override DataGridCaptionRowRenderer _createRenderer(SkiaPlatform platform)
		{
			return new DataGridFilterRowRenderer(platform, this);
		}

		internal override IEnumerable<DataGridCaptionCell> _getCaptionCells()
		{
			return _filter_cells;
		}
	}
}
