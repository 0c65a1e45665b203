/*
 * A filter-row cell that picks its definition from the column's Filter array by the row's caption
 * index. That definition's type decides both the renderer the cell creates and the filter it
 * reports. Text edits arrive through the editor adapter, and every change makes the grid rebuild
 * its filters and refresh its rows.
 */
using System;
using ALVITIA.Skia.Text;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class DataGridFilterCell : DataGridCaptionCell, ITextEditorTextAdapter
	{
		private readonly DataGridFilterDefinition _filter_definition;

		public DataGridFilterCell(DataGridControl parent, DataGridFilterRow filter_row, DataGridRenderedColumn column) : base(parent, filter_row, column)
		{
			// A column with fewer filter definitions than this row's index, or a null entry at
			// that index, falls back to None; e.g. a Filter array of length 1 on caption row 1
			// gives None.
			var caption_definition = _caption_row.CaptionRowIndex < column.ColumnDefinition.Filter.Length ? column.ColumnDefinition.Filter[_caption_row.CaptionRowIndex] : null;
			if (caption_definition == null)
			{
				caption_definition = DataGridFilterDefinition.None;
			}

			_filter_definition = caption_definition;
		}

		#region ITextEditorTextAdapter

		string ITextEditorTextAdapter.GetTextByEditor()
		{
			return _getTextByEditor();
		}
		void ITextEditorTextAdapter.SetTextByEditor(string value)
		{
			_setTextByEditor(value);
		}

		void ITextEditorTextAdapter.SendTextFinished()
		{
		}
		void ITextEditorTextAdapter.SendTextChanged()
		{
			_parent.Rows.UpdateFilters();
			_parent.Rows.Refresh();
		}

		#endregion

		protected override DataGridCaptionCellRenderer _createRenderer(ALVITIA.Skia.SkiaPlatform platform)
		{
			switch (_filter_definition.Type)
			{
				case DataGridFilterType.NONE:
					return new DataGridFilterCellNoneRenderer(platform, this);
				case DataGridFilterType.NORMAL:
					return new DataGridFilterCellNormalRenderer(platform, this);
				case DataGridFilterType.CUSTOM_CHECKBOX_ALL:
					return new DataGridFilterCellCustomCheckboxRenderer(platform, this, _filter_definition);
			}
			return new DataGridFilterCellNoneRenderer(platform, this);
		}

		/// <summary>
		/// Only NORMAL cells yield a filter, a case-insensitive contains match on the typed text;
		/// NONE and checkbox cells return null, as do unknown types.
		/// </summary>
		public DataGridFilter GetFilter()
		{
			switch (_filter_definition.Type)
			{
				case DataGridFilterType.NONE:
					return null;
				case DataGridFilterType.NORMAL:
					return new DataGridFilter(DataGridFilterMode.CONTAINS, GetText(), _column);
				case DataGridFilterType.CUSTOM_CHECKBOX_ALL:
					return null;
			}
			return null;
		}
	}
}
