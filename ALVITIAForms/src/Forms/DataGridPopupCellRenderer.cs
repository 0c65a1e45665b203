/*
 * Shows a grid cell as an inline text editor and, while editing, opens a popup control built by
 * the column's PropertyPopupControl factory, anchored under the cell's last drawn bounds. The
 * editor reads and writes text through this class: edits go into _text_still_unfinished, and each
 * change or finish is forwarded to the popup with SendUpdate. When the popup reports a chosen
 * value through SendValueUpdatedByPopup, the row reloads its cell texts and editing stops. Focus
 * and first clicks start editing, and unfocus or removal stops it.
 */
using System;
using ALVITIA.Skia;
using ALVITIA.Skia.Text;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class DataGridPopupCellRenderer : DataGridBaseCellRenderer<DataGridPopupCell>, ITextEditorRenderer, ITextEditorTextAdapter, IDataGridPopupOwningRenderer
    {
        /// <summary>
        /// Built with this instance as both its renderer and its text adapter, so the editor sizes,
        /// invalidates and gets or sets its text through the explicit interface members of this
        /// class.
        /// </summary>
        private readonly TextEditor _editor;
        private readonly DoubleClickRecognizer _doubleclick_recognizer = new DoubleClickRecognizer();
        /// <summary>
        /// Popup opened by the current edit, or null when none is open; _stopEditing clears it, and
        /// a new popup replaces it only after that popup opens.
        /// </summary>
        private IDataGridPopupControl _popup_view;
        /// <summary>
        /// Text typed in the current edit; null means nothing has been typed since editing last
        /// stopped, so GetTextByEditor falls back to Element.LoadTextForEdit.
        /// </summary>
        private string _text_still_unfinished;

        public DataGridPopupCellRenderer(SkiaPlatform platform, DataGridPopupCell element) : base(platform, element)
        {
            _editor = new TextEditor(this, this, _textpaint_default, LineBreakMode.TailTruncation, true, true);
        }

        // Overrides

        string ITextEditorTextAdapter.GetTextByEditor() => _text_still_unfinished ?? Element.LoadTextForEdit();
        void ITextEditorTextAdapter.SetTextByEditor(string value) => _text_still_unfinished = value;

        /// <summary>
        /// Finished and changed both forward the typed text to the popup, and send nothing while no
        /// text has been typed in this edit.
        /// </summary>
        void ITextEditorTextAdapter.SendTextFinished()
        {
            if (_text_still_unfinished != null)
                _popup_view?.SendUpdate(new DataGridPopupUpdateEventArgs(_text_still_unfinished));
        }

        void ITextEditorTextAdapter.SendTextChanged()
        {
            if (_text_still_unfinished != null)
                _popup_view?.SendUpdate(new DataGridPopupUpdateEventArgs(_text_still_unfinished));
        }

        /// <summary>
        /// Clips to the cell, shrinks by 1 on every side, then by PADDING_X on left and right; for
        /// a 100x20 cell the text area is 98-2*PADDING_X wide and 18 high, and Restore undoes the
        /// clip.
        /// </summary>
        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            canvas.Save();
            canvas.ClipRect(bounds);

            DrawRect r1 = bounds;
            r1.Inflate(-1f, -1f);

            DrawRect r2 = r1;
            r2.Inflate(-DataGridBaseCellRenderer.PADDING_X, 0f);

            _editor.EnsureSize(r2.Size);
            _editor.Draw(canvas, bounds, r2.Location);

            canvas.Restore();
        }

        protected override bool _getChildrenClippedToBounds() => false;

        // ITextEditorRenderer

        DrawSize ITextEditorRenderer.GetTextSize() => _bounds_previous_draw.Size - new DrawSize(DataGridBaseCellRenderer.PADDING_X * 2f, 0f);
        void ITextEditorRenderer.SendScheduleSkiaInvalidation() => SendScheduleSkiaInvalidation();
        void ITextEditorRenderer.SendUnfocus() => SendUnfocus();

        // Renderer

        protected override Color _getBackgroundColor()
        {
            // Order of precedence: invalid, then editing (white), then selected row; a non-default
            // color from the column's background getter, evaluated on the row context, overrides
            // all three.
            Color back = Color.Default;
            if (!Element.IsValid)
                back = HardcodedStyles.ColorDataGridCellInvalidBackground;
            else if (_is_editing)
                back = Color.White;
            else if (Element.RenderedCell.GridControl.Selection.IsSelectedRow(Element.RenderedCell))
                back = HardcodedStyles.ColorDataGridCellSelectedBackground;
            var getter = Element.Column.ColumnDefinition.PropertyBackgroundColor;
            if (getter != null)
            {
                var color = getter.Load(Element.RenderedCell.Row.RowContext);
                if (!color.IsDefault)
                    back = color;
            }
            return back;
        }

        // Events

        protected override bool _checkHitTest(HitTestPurposeKind purpose, DrawPoint p)
        {
            return _bounds_previous_draw.Contains(p);
        }

        /// <summary>
        /// Left drag is accepted only when an editor exists, and wheel input is never claimed by
        /// this cell; every other purpose is.
        /// </summary>
        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            switch (purpose)
            {
                case HitTestPurposeKind.BUTTON_LEFT_DRAG:
                    return _editor != null;
                case HitTestPurposeKind.WHEEL:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// The cell is selected first; a click on a cell that is not editing starts editing, which
        /// selects all text, and only later clicks reach the editor to place the caret.
        /// </summary>
        protected override bool _handleMouseLeftDown(DrawPoint p)
        {
            Element.RenderedCell.GridControl.Selection.SetSelectedCell(Element.RenderedCell);

            // always starts edit on first click
            Log.Debug($"_handleMouseLeftDown: {p}, _is_editing = {_is_editing}, _editor= {_editor}");
            if (_is_editing)
                _editor?.HandleMouseLeftDown(p);
            else
                _startEditing();
            return true;
        }

        protected override bool _handleMouseLeftUp(DrawPoint p)
        {
            _editor?.HandleMouseLeftUp(p);
            return true;
        }

        protected override bool _handleMouseDragStart(DrawPoint p) =>
            _editor?.HandleMouseDragStart(p) ?? false;

        protected override bool _handleMouseDragMove(SkiaDragEventArgs e) =>
            _editor?.HandleMouseDragMove(e) ?? false;

        protected override bool _handleMouseDragCancel(SkiaDragEventArgs e) =>
            _editor?.HandleMouseDragCancel(e) ?? false;

        protected override bool _handleMouseDragStop(SkiaDragEventArgs e) =>
            _editor?.HandleMouseDragStop(e) ?? false;

        protected override void _onRemoved() => _stopEditing();

        /// <summary>
        /// Returns false when the new focus target is the popup's own renderer or any renderer
        /// below it, and true for any other target or when no popup is open.
        /// </summary>
        protected override bool _wouldGiveFocusTo(SkiaBaseRenderer new_focused_renderer)
        {
            var popup_renderer = _popup_view?.GetElementModel().SkiaRenderer;
            if (new_focused_renderer == popup_renderer || (popup_renderer != null && popup_renderer.IsDescendentRenderer(new_focused_renderer)))
                return false;
            return true;
        }

        /// <summary>
        /// Called by the popup after a choice: reloads the text of every cell in this row from its
        /// model, then stops editing, which closes the popup and drops any typed text.
        /// </summary>
        void IDataGridPopupOwningRenderer.SendValueUpdatedByPopup()
        {
            Element.RenderedCell.Row.UpdateValues();
            _stopEditing();
        }

        object IDataGridPopupOwningRenderer.GetRowContextByPopup() => Element.RenderedCell.Row.RowContext;

        /// <summary>
        /// Does nothing when already editing or when the column is read-only. The editor starts and
        /// selects all before the popup is created. The popup is anchored at the bottom-left of the
        /// last drawn bounds, and any earlier popup is closed and replaced only if both the
        /// hovering control is placed and Open succeeds. The final update carries null at this
        /// point, which the event args turn into an empty string.
        /// </summary>
        private void _startEditing()
        {
            if (_is_editing) return;
            if (Element.Column.ColumnDefinition.IsReadonly) return;
            _is_editing = true;
            _has_focus = true;

            _editor.StartEditing();
            _editor.SendSelectAll();

            var popup = Element.Column.ColumnDefinition.PropertyPopupControl.Create(_model.GetWindowContext(), this);
            var input_point = new DrawPoint(_bounds_previous_draw.Left, _bounds_previous_draw.Bottom);
            var hover = popup.GetHoveringControl();
            if (DesktopContextMenuContainer.CreateHoveringControl(_getTooltipRootElement(input_point), input_point, hover, DesktopContextMenuGravity.TOP_LEFT))
            {
                if (popup.Open())
                {
                    _popup_view?.Close();
                    _popup_view = popup;
                }
            }
            _popup_view?.SendUpdate(new DataGridPopupUpdateEventArgs(_text_still_unfinished));
        }

        /// <summary>
        /// The popup is closed even when not editing; the rest runs only during an edit. Clearing
        /// the typed text before the forced update makes later reads through GetTextByEditor return
        /// the element's stored text.
        /// </summary>
        private void _stopEditing()
        {
            Log.Debug("triggered: _stopEditing");
            _popup_view?.Close();
            _popup_view = null;
            if (!_is_editing) return;
            _editor.StopEditing();
            _is_editing = false;
            _has_focus = false;
            _text_still_unfinished = null;

            _editor.SendSelectNothingBegin();
            _editor.SendForceUpdateTextFromElement();
        }

        protected override void _handleFocus()
        {
            _startEditing();
        }

        protected override void _handleUnfocus()
        {
            _stopEditing();
        }

        protected override bool _handleKeyDown(SkiaKey key) => _editor?.HandleKeyDown(key) ?? false;
        protected override bool _handleKeyUp(SkiaKey key) => _editor?.HandleKeyUp(key) ?? false;

        protected override bool _handleTextInput(string text) => _editor?.HandleTextInput(text) ?? false;

        /// <summary>
        /// Right clicks go to the grid with this cell's model; the matching up and cancel events
        /// are consumed without action.
        /// </summary>
        protected override bool _handleMouseRightDown(DrawPoint p)
        {
            Element.RenderedCell.GridControl.SendRightClick(p, Element);
            return true;
        }

        protected override bool _handleMouseRightUp(DrawPoint p) => true;
        protected override bool _handleMouseRightCancel(DrawPoint p) => true;
    }
}
