/*
 * Cell that buffers editor text and commits it only when editing finishes: the editor reads
 * pending or loaded text, each change is held in the buffer, and finishing stores the text, raises
 * the finished notification and clears the buffer.
 */
using System;

using SkiaSharp;

using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class DataGridTextCell : DataGridBaseCell, ITextEditorTextAdapter
	{
		/// <summary>
		/// Null means no pending edit.
		/// </summary>
		string _text_still_unfinished = null;

		public DataGridTextCell(DataGridControl parent, DataGridRenderedCell rendered_cell, DataGridRenderedColumn column) : base(parent, rendered_cell, column)
		{
		}

		string ITextEditorTextAdapter.GetTextByEditor()
		{
			return _text_still_unfinished ?? LoadTextForEdit();
		}

		void ITextEditorTextAdapter.SetTextByEditor(string value)
		{
			// Null is kept as empty, so a finish still commits a cleared value.
			_text_still_unfinished = value ?? string.Empty;
		}

		void ITextEditorTextAdapter.SendTextFinished()
		{
			Log.Debug(Environment.StackTrace);

			if (_text_still_unfinished != null)
			{
				StoreTextByEditor(_text_still_unfinished);
				SendTextFinished();
				// Clearing afterwards makes the next read reload the stored text.
				_text_still_unfinished = null;
			}
		}

		void ITextEditorTextAdapter.SendTextChanged()
		{
		}

		public override DataGridBaseCellRenderer MakeRenderer(ALVITIA.Skia.SkiaPlatform platform)
		{
			return new DataGridTextCellRenderer(platform, this);
		}
	}
}
