/*
 * Draws a grid cell whose text value acts as a checkbox flag and toggles that value on left mouse
 * down. Rows in the selection get the selected background first. The value "2" shows the column's
 * multiple-state font icon if one is set; any other non-empty value counts as true only when it is
 * "1", and is drawn with the column's true or false icon or, when that icon is absent, a built-in
 * checkbox. A null or empty value draws nothing beyond the background. Hit tests answer only tap
 * and hover, over the whole area of the previous draw.
 */
namespace ALVITIA.Forms
{
    using System;
    using System.Numerics;
    using ALVITIA.Skia;

    public sealed class DataGridCheckboxCellRenderer : DataGridBaseCellRenderer<DataGridCheckboxCell>
    {
        private DrawRect _checkbox_bounds;

        public DataGridCheckboxCellRenderer(SkiaPlatform platform, DataGridCheckboxCell element)
            : base(platform, element)
        {
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            if (Element.RenderedCell.GridControl.Selection.IsSelectedRow(Element.RenderedCell))
            {
                canvas.DrawRectFill(bounds, HardcodedStyles.ColorDataGridCellSelectedBackground);
            }

            // Draw a standard checkbox without text
            var checkbox_padding = 4f;
            // Example with a cell 100 wide and 25 high at left 0: x = (100 - 25 + 8) / 2 = 41.5
            // and width = 25 - 8 = 17, so the square spans 41.5 to 58.5 and is centered on 50,
            // starting 4 below the top.
            var bounds_checkbox_x = bounds.Left + (bounds.Width - bounds.Height + checkbox_padding * 2) / 2f;
            var bounds_checkbox_y = bounds.Top + checkbox_padding;
            var bounds_checkbox_w = bounds.Height - checkbox_padding * 2;
            var bounds_checkbox_h = bounds.Height - checkbox_padding * 2;
            var bounds_checkbox = new DrawRect(bounds_checkbox_x, bounds_checkbox_y, bounds_checkbox_x + bounds_checkbox_w, bounds_checkbox_y + bounds_checkbox_h);
            // A square with the cell's height as its side, centered on the cell and not inset: for
            // 100 by 25 it spans 37.5 to 62.5 across.
            var bounds_icon = new DrawRect(bounds.MidX - bounds.Height / 2f, bounds.MidY - bounds.Height / 2f, bounds.MidX + bounds.Height / 2f, bounds.MidY + bounds.Height / 2f);

            var value = Element.LoadTextForEdit();
            if (!string.IsNullOrEmpty(value))
            {
                var coldef = (DataGridCheckboxColumn)Element.Column.ColumnDefinition;

                // The icon font size becomes the cell height plus this, for example 25 + 6 = 31.
                int fixed_extra = 6; // icon overdraw hack

                // Tested before the true or false branch, so "2" is never drawn as an unchecked
                // box.
                if (value == "2")
                {
                    var fonticon = coldef.FontIconCheckboxMultiple;
                    if (fonticon != null)
                    {
                        canvas.DrawIcon(this.Wrapper, bounds_icon, fonticon.CompiledText, fonticon.Color, (int)bounds.Height + fixed_extra, fonticon.FontName);
                    }
                }
                else
                {
                    // Any value other than "1", such as "0" or "true", counts as false here.
                    var value_bool = value == "1";
                    var fonticon = value_bool ? coldef.FontIconCheckboxTrue : coldef.FontIconCheckboxFalse;
                    if (fonticon != null)
                    {
                        canvas.DrawIcon(this.Wrapper, bounds_icon, fonticon.CompiledText, fonticon.Color, (int)bounds.Height + fixed_extra, fonticon.FontName);
                    }
                    else
                    {
                        // Fallback used only when the column has no font icon for this state.
                        canvas.DrawCheckbox(bounds_checkbox, value_bool, value_bool ? HardcodedStyles.ColorCheckboxActiveForeground : HardcodedStyles.ColorCheckboxInactiveForeground, value_bool ? HardcodedStyles.ColorCheckboxActiveBackground : HardcodedStyles.ColorCheckboxInactiveBackground);
                    }
                }
            }

            _checkbox_bounds = bounds_checkbox;
        }

        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            // Other purposes never hit this cell.
            if (purpose == HitTestPurposeKind.TAP || purpose == HitTestPurposeKind.HOVER)
            {
                return true;
            }
            else
            {
                return false;
            }            
        }

        protected override bool _checkHitTest(HitTestPurposeKind purpose, DrawPoint p)
        {
            // Tests the whole cell area from the last draw, not only the checkbox square.
            return _bounds_previous_draw.Contains(p);
        }

        protected override bool _handleMouseLeftDown(DrawPoint p)
        {
            // Only "1" becomes "0"; every other value, including "2" and empty, becomes "1"; the
            // new value is stored and then reported as finished.
            var value = Element.LoadTextForEdit() == "1" ? "0" : "1";
            Element.StoreTextByEditor(value);
            Element.SendTextFinished();
            return true;
        }

        protected override bool _handleMouseLeftUp(DrawPoint p)
        {
            // Reports the event handled with no further action, since the toggle already happened
            // on mouse down.
            return true;
        }
    }
}
