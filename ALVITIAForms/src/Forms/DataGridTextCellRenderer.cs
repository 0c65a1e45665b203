/*
 * Draws a data grid text cell through a TextEditor and turns pointer, key and focus input into
 * selection, editing and grid click events. A left press selects the cell and starts editing
 * unless the column is read-only. It then reports a double or single click to the grid, or else
 * hands the press to the editor. Gaining focus starts editing, and losing focus or being removed
 * stops it, through guarded helpers. The editor calls back through ITextEditorRenderer for its
 * text area, redraws and unfocus.
 */
#define HARD_ASSERTS
using ALVITIA.Forms.Controls.Layouts;
using ALVITIA.Skia;
using ALVITIA.Skia.Text;
using Xamarin.Forms;

using ISkiaCanvasView = ALVITIA.Skia.ICanvasView;
using ISkiaButton = ALVITIA.Skia.IViewButtonControl;
using Paint = ALVITIA.Skia.TextPaint;

namespace ALVITIA.Forms
{
  public sealed class DataGridTextCellRenderer : DataGridBaseCellRenderer<DataGridTextCell>,
    ITextEditorRenderer
  {
    private readonly TextEditor _editor;
    private readonly DoubleClickRecognizer _doubleclick_recognizer = new DoubleClickRecognizer();

    public DataGridTextCellRenderer(SkiaPlatform platform, DataGridTextCell element)
      : base(platform, element)
    {
      // The editor is created once and draws the element's text with tail truncation.
      _editor = new TextEditor(this, Element, _textpaint_default, LineBreakMode.TailTruncation, true, true);
    }
    protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
    {
      // Save and ClipRect keep the text inside the cell bounds; Restore drops the clip for later
      // drawing.
      canvas.Save();
      canvas.ClipRect(bounds);
      Paint paint = _textpaint_default;
      // The text area sits one unit in from the bounds on each side, then PADDING_X further in
      // horizontally only.
      DrawRect content_bounds = bounds.Inflated(-1, -1);
      DrawRect padded_content_bounds = content_bounds.Inflated(-DataGridBaseCellRenderer.PADDING_X, 0);
      // Text is reloaded from the element and the editor resized on every draw, so model changes
      // and column resizes show up on the next draw.
      _editor.SendForceUpdateTextFromElement();
      _editor.EnsureSize(padded_content_bounds.Size);
      _editor.Draw(canvas, bounds, padded_content_bounds.Location);
      canvas.Restore();
    }
    #region ITextEditorRenderer
    DrawSize ITextEditorRenderer.GetTextSize()
    {
      // Width is the last drawn bounds less PADDING_X on both sides, with height unchanged; for
      // example, a 120-wide cell with a PADDING_X of 4 gives 112.
      return _bounds_previous_draw.Size - new DrawSize(DataGridBaseCellRenderer.PADDING_X * 2, 0);
    }
    void ITextEditorRenderer.SendScheduleSkiaInvalidation()
    {
      SendScheduleSkiaInvalidation();
    }
    void ITextEditorRenderer.SendUnfocus()
    {
      SendUnfocus();
    }
    #endregion
    protected override Color _getBackgroundColor()
    {
      // Precedence is invalid, then editing (white), then selected row. A non-default column
      // background color loaded for this row overrides all three.
      Color background = Color.Default;

      if (!Element.IsValid)
      {
        background = HardcodedStyles.ColorDataGridCellInvalidBackground;
      }
      else
      {
        if (_is_editing)
        {
          background = Color.White;
        }
        else if (Element.RenderedCell.GridControl.Selection.IsSelectedRow(Element.RenderedCell))
        {
          background = HardcodedStyles.ColorDataGridCellSelectedBackground;
        }
      }
      DataGridBaseReadonlyPropertyAccess<Color> bg_property = Element.Column.ColumnDefinition.PropertyBackgroundColor;
      if (bg_property != null)
      {
        Color result = bg_property.Load(Element.RenderedCell.Row.RowContext);
        if (!result.IsDefault)
        {
          background = result;
        }
      }
      return background;
    }
    protected override bool _checkHitTest(HitTestPurposeKind purpose, DrawPoint p)
    {
      return _bounds_previous_draw.Contains(p);
    }
    protected override bool _canHitTest(HitTestPurposeKind purpose)
    {
      switch (purpose)
      {
        case HitTestPurposeKind.BUTTON_LEFT_DRAG:
          // Drags are accepted only when an editor exists, since the drag handlers below forward
          // to it.
          return _editor != null;
        case HitTestPurposeKind.WHEEL:
          return false;
      }
      return true;
    }
    protected override bool _handleMouseLeftDown(DrawPoint p)
    {
      // Selection is updated first, so the grid already has this cell selected when any click
      // event reaches it.
      Element.RenderedCell.GridControl.Selection.SetSelectedCell(Element.RenderedCell);
      Log.Debug($"_handleMouseLeftDown: {p}, _is_editing = {_is_editing}, _editor= {_editor}");
      if (!_is_editing)
      {
        _startEditing();
      }
      // If the grid accepts double clicks and the recognizer detects one, the grid gets it.
      // Otherwise the grid gets a single click if it accepts one. Only when neither applies does
      // the editor receive the press, which is always consumed.
      if (Element.RenderedCell.GridControl.CanDoubleClick() && _doubleclick_recognizer.CheckIsDoubleClick())
      {
        Element.RenderedCell.GridControl.SendDoubleClick(Element.RenderedCell.Row.RowContext);
      }
      else
      {
        if (Element.RenderedCell.GridControl.CanSingleClick())
        {
          Element.RenderedCell.GridControl.SendSingleClick(Element.RenderedCell.Row.RowContext);
        }
        else
        {
          _editor?.HandleMouseLeftDown(p);
        }
      }
      return true;
    }
    protected override bool _handleMouseLeftUp(DrawPoint p)
    {
      _editor?.HandleMouseLeftUp(p);

      return true;
    }
    protected override bool _handleMouseDragStart(DrawPoint p)
    {
      return _editor?.HandleMouseDragStart(p) ?? false;
    }
    protected override bool _handleMouseDragMove(SkiaDragEventArgs e)
    {
      return _editor?.HandleMouseDragMove(e) ?? false;
    }
    protected override bool _handleMouseDragCancel(SkiaDragEventArgs e)
    {
      return _editor?.HandleMouseDragCancel(e) ?? false;
    }
    protected override bool _handleMouseDragStop(SkiaDragEventArgs e)
    {
      return _editor?.HandleMouseDragStop(e) ?? false;
    }
    protected override void _onRemoved()
    {
      // Takes the editor out of editing when the cell is removed.
      _stopEditing();
    }
    private void _startEditing()
    {
      if (_is_editing)
      {
        return;
      }
      // Read-only columns never enter editing, so focusing them changes no flag.
      if (Element.Column.ColumnDefinition.IsReadonly)
      {
        return;
      }
      _is_editing = true;
      _has_focus = true;

      _editor.StartEditing();
    }
    private void _stopEditing()
    {
      if (!_is_editing)
      {
        return;
      }
      _editor.StopEditing();

      _is_editing = false;
      _has_focus = false;
    }
    protected override void _handleFocus()
    {
      _startEditing();
    }
    protected override void _handleUnfocus()
    {
      _stopEditing();
    }
    protected override bool _handleKeyDown(SkiaKey key)
    {
      if (_editor == null)
      {
        return false;
      }
      // Key presses, key releases and text input pass straight to the editor, whose return value
      // says whether it handled them.
      return _editor.HandleKeyDown(key);
    }
    protected override bool _handleKeyUp(SkiaKey key)
    {
      if (_editor == null)
      {
        return false;
      }
      return _editor.HandleKeyUp(key);
    }
    protected override bool _handleTextInput(string text)
    {
      if (_editor == null)
      {
        return false;
      }
      return _editor.HandleTextInput(text);
    }
    protected override bool _handleMouseRightDown(DrawPoint p)
    {
      // A right press goes to the grid with the press point and this cell's element; the matching
      // up and cancel are consumed without action.
      Element.RenderedCell.GridControl.SendRightClick(p, Element);
      return true;
    }
    protected override bool _handleMouseRightUp(DrawPoint p)
    {
      return true;
    }
    protected override bool _handleMouseRightCancel(DrawPoint p)
    {
      return true;
    }
  }
}
