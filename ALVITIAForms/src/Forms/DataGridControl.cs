/*
 * The Xamarin view that hosts the grid, owning the column collection, the row collection built on
 * the columns, and the selection built on both; the constructor creates them in that order because
 * each takes the ones before it. Invalidation and click handling are passed out through public
 * command fields: each Send method runs the assigned command and does nothing when the field is
 * null. Header, filter, footer and content sizes are forwarded to the collections. Right clicks
 * are described by DataGridContextMenuEventArgs, carrying the point, cell, row and row context.
 */
namespace ALVITIA.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using Xamarin.Forms;
    using ALVITIA.Skia;

    public sealed class DataGridControl : View
    {
        private readonly IWindowContext _window_context;
        private readonly DataGridColumnCollection _columns;
        private readonly DataGridRowCollection _rows;
        private readonly DataGridSelection _selection;

        /// <summary>
        /// Public fields assigned by the host; while a field is null its event is dropped.
        /// </summary>
        public Command CommandSkiaInvalidate;

        public Command<object> CommandDoubleClick;
        public Command<object?> CommandSingleClick;

        public Command<DataGridContextMenuEventArgs> CommandRightClick;

        public DataGridColumnCollection Columns
        {
            get { return _columns; }
        }

        public DataGridRowCollection Rows
        {
            get { return _rows; }
        }

        public DataGridSelection Selection
        {
            get { return _selection; }
        }

        public DataGridControl(IWindowContext window_context) : base()
        {
            _window_context = window_context;
            _columns = new DataGridColumnCollection(this);
            _rows = new DataGridRowCollection(this, _columns);
            _selection = new DataGridSelection(this, _rows, _columns);
            // Margin of 5 on every side of the grid.
            Margin = new Thickness(5);
        }

        internal IWindowContext GetWindowContext()
        {
            return _window_context;
        }

        /// <summary>
        /// Static and writable, so one value is shared by every grid; caption area heights are row
        /// counts times it, for example 3 footer rows give 75.
        /// </summary>
        public static int ROW_HEIGHT = 25;

        public Size GetHeaderSize()
        {
            return Columns.GetHeaderSize();
        }

        public Size GetFilterSize()
        {
            return Columns.GetFilterSize();
        }

        public Size GetFooterSize()
        {
            return Columns.GetFooterSize();
        }

        public Size GetContentSize()
        {
            return Rows.GetContentSize();
        }

        public void SetDataSource<T>(IEnumerable<T> data)
        {
            // A null source is ignored and the current rows stay as they are.
            if (data == null)
                return;

            _rows.UpdateFilters();
            _rows.SetData(data);
        }

        public void SendInvalidateSkia()
        {
            CommandSkiaInvalidate?.Execute(null);
        }

        /// <summary>
        /// True only when a double-click command is assigned, which lets callers test before
        /// calling SendDoubleClick.
        /// </summary>
        public bool CanDoubleClick()
        {
            return CommandDoubleClick != null;
        }

        public void SendDoubleClick(object value)
        {
            CommandDoubleClick?.Execute(value);
        }

        public bool CanSingleClick()
        {
            return CommandSingleClick != null;
        }

        public void SendSingleClick(object value)
        {
            CommandSingleClick?.Execute(value);
        }

        public void SendRightClick(DrawPoint p, DataGridBaseCell cell)
        {
            // The cell is dereferenced to reach its row and row context, so a null cell throws
            // here.
            CommandRightClick?.Execute(new DataGridContextMenuEventArgs(this, p, cell, cell.RenderedCell.Row, cell.RenderedCell.Row.RowContext));
        }
    }

    /// <summary>
    /// Payload for the right-click command, holding the grid, the click point, the cell, its row
    /// and that row's context object.
    /// </summary>
    public sealed class DataGridContextMenuEventArgs : EventArgs
    {
        public DataGridControl GridControl;
        public DrawPoint Point;
        public DataGridBaseCell Cell;
        public DataGridRenderedRow Row;
        public object RowContext;

        public DataGridContextMenuEventArgs(DataGridControl gridcontrol, DrawPoint point, DataGridBaseCell cell, DataGridRenderedRow row, object row_context)
        {
            GridControl = gridcontrol;
            Point = point;
            Cell = cell;
            Row = row;
            RowContext = row_context;
        }
    }
}
