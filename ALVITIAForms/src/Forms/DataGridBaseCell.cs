using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// The model of one body cell of a DataGridControl: reads its text from the row through the
	/// column definition's property accessors and writes edits back the same way.
	/// </summary>
	public abstract class DataGridBaseCell : DataGridBaseView
	{
		private readonly DataGridControl _parent;
		private readonly DataGridRenderedCell _rendered_cell;
		private readonly DataGridRenderedColumn _column;
		private string _text;
		private string _text_for_display;

		protected DataGridBaseCell(DataGridControl parent, DataGridRenderedCell rendered_cell, DataGridRenderedColumn column)
			: base(parent.GetWindowContext())
		{
			_parent = parent;
			_rendered_cell = rendered_cell;
			_column = column;
		}

		public DataGridControl GridControl => _parent;
		public DataGridRenderedCell RenderedCell => _rendered_cell;
		public DataGridRenderedColumn Column => _column;

		private object _rowContext => _rendered_cell.Row.RowContext;

		/// <summary>
		/// Reads the cell's value and its display text (the value when the column has no display
		/// accessor) from the row.
		/// </summary>
		public virtual void LoadText()
		{
			var definition = _column.ColumnDefinition;
			_text = definition.PropertyValue?.Load(_rowContext);
			_text_for_display = definition.PropertyValueForDisplay != null ? definition.PropertyValueForDisplay.Load(_rowContext) : _text;
		}

		public string GetTextForDisplay() => _text_for_display ?? string.Empty;

		/// <summary>
		/// The current value of the row, read again (an edit starts from what the row holds now).
		/// </summary>
		public string LoadTextForEdit() => _column.ColumnDefinition.PropertyValue?.Load(_rowContext);

		/// <summary>
		/// The value footers add up: the footer accessor's when the column has one, else the
		/// cell's value.
		/// </summary>
		public string GetTextForFooter()
		{
			var definition = _column.ColumnDefinition;
			return definition.PropertyValueForFooter != null ? definition.PropertyValueForFooter.Load(_rowContext) : LoadTextForEdit();
		}

		/// <summary>
		/// Writes an edited value into the row and reads the cell again.
		/// </summary>
		public void StoreTextByEditor(string value)
		{
			_column.ColumnDefinition.PropertyValue?.Store(_rowContext, value);
			LoadText();
		}

		/// <summary>
		/// An edit is done: filters and footers are applied again.
		/// </summary>
		public void SendTextFinished()
		{
			_parent.Rows.Refresh();
		}

		/// <summary>
		/// False when the column marks the row's value invalid.
		/// </summary>
		public bool IsValid => !(_column.ColumnDefinition.PropertyIsInvalid?.Load(_rowContext) ?? false);

		public abstract DataGridBaseCellRenderer MakeRenderer(SkiaPlatform platform);

		public override Color GetBackgroundColor(ControlInteractionState state)
		{
			var definition = _column.ColumnDefinition;
			if (!IsValid)
			{
				return HardcodedStyles.ColorDataGridCellInvalidBackground;
			}
			return definition.PropertyBackgroundColor?.Load(_rowContext) ?? Color.Transparent;
		}

		public override bool CanHaveTooltip() => _column.ColumnDefinition.PropertyValueTooltipText != null;

		public override string GetTooltipText() => _column.ColumnDefinition.PropertyValueTooltipText?.Load(_rowContext) ?? string.Empty;
	}
}
