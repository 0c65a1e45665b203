using System;
using System.Collections.Immutable;
using System.Linq;

namespace ALVITIA.Forms
{
	public sealed class DataGridFilter
	{
		private readonly DataGridFilterMode _mode;
		private readonly string _text;
		private readonly DataGridRenderedColumn _column;

		public DataGridFilter(DataGridFilterMode mode, string text, DataGridRenderedColumn column)
		{
			_mode = mode;
			_text = text;
			_column = column;
		}

		public ImmutableArray<DataGridRenderedRow> Apply(ImmutableArray<DataGridRenderedRow> a)
		{
			var column_index = _column.ColumnIndex;
			// Null filter text acts as empty, so CONTAINS and STARTSWITH keep every row and EQUALS
			// keeps only rows whose cell text is empty.
			var filter_value_lowercase = (_text ?? string.Empty).ToLower();
			var filter_value_double = (_text ?? string.Empty).ToDouble();

			return a.Where(row =>
			{
				var text = row.Cells[column_index].CellModel.LoadTextForEdit() ?? string.Empty;

				switch (_mode)
				{
					case DataGridFilterMode.EQUALS:
						return text.ToLower().Equals(filter_value_lowercase);
					case DataGridFilterMode.CONTAINS:
						return text.ToLower().Contains(filter_value_lowercase);
					case DataGridFilterMode.STARTSWITH:
						return text.ToLower().StartsWith(filter_value_lowercase);

					case DataGridFilterMode.GREATER_THAN:
						return text.ToDouble() > filter_value_double;
					case DataGridFilterMode.GREATER_EQUAL:
						return text.ToDouble() >= filter_value_double;
					case DataGridFilterMode.LESS_THAN:
						return text.ToDouble() < filter_value_double;
					case DataGridFilterMode.LESS_EQUAL:
						return text.ToDouble() <= filter_value_double;
				}
				// Any mode not listed above keeps every row.
				return true;
			}).ToImmutableArray();
		}
	}
}
