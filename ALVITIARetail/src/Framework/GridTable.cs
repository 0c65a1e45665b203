/*
 * Lays out GridCell views in rows and columns, sizing each column and row from absolute, auto or
 * star definitions. Rows arrive through AutoDetect, which is also the XAML content property and
 * numbers rows in the order they arrive. Cells register through InternalAdd, which stores them by
 * column and row and adds them as children. OnMeasure, OnSizeAllocated and LayoutChildren all lead
 * into CalculateLayout, which fills cacheX and cacheY with per-column and per-row offsets and
 * sizes, and cells are then placed from those caches. The isLayoutInvalid flag, together with size
 * changes of at least one unit, decides when the caches are rebuilt.
 */
namespace ALVITIA.Framework
{
    #region using

    using ALVITIA.Forms;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Xamarin.Forms;

    #endregion using

    /// <summary>
    /// Displays views in grid within a grid of rows and columns.
    /// </summary>
    [ContentProperty(nameof(AutoDetect))]
    public class GridTable : Layout<View>, IGridTableInternal
    {
        #region	Fields

        /// <summary>
        /// Window context handed to each GridRow that Add(params GridCell[]) creates.
        /// </summary>
        private readonly IWindowContext _window_context = null;

        /// <summary>
        /// Static switch shared by all instances; when true, measuring and layout passes write
        /// debug logs and CalculateLayout is benchmarked.
        /// </summary>
        public static bool DEBUG_GRIDTABLE = false;

        /// <summary>
        /// Gap between adjacent columns; CalculateLayout and CachedWidth add it between columns, so
        /// a cell spanning n columns gains n - 1 gaps.
        /// </summary>
        public double SpacingX { get; set; } = 10;
        /// <summary>
        /// Gap between adjacent rows, used the same way as SpacingX along the vertical axis.
        /// </summary>
        public double SpacingY { get; set; } = 10;

        /// <summary>
        /// Number of rows; AutoDetect raises it by one per row, and CalculateLayout raises it to at
        /// least the number of row definitions.
        /// </summary>
        internal int countRows;
        internal int countColumns;

        /// <summary>
        /// Cells keyed by Size(column, row), with Width holding the column and Height the row;
        /// getCell reads it during layout.
        /// </summary>
        private readonly Dictionary<Size, GridCell> cells = new Dictionary<Size, GridCell>();

        /// <summary>
        /// Per-column lengths; _fixSizeDefinitions pads them with Auto so they are at least
        /// countColumns long.
        /// </summary>
        internal GridLength[] columnDefinitions = { };
        internal GridLength[] rowDefinitions = { };

        /// <summary>
        /// Per-axis results of the last CalculateLayout plus the last allocated and laid-out
        /// totals; cacheX covers columns and cacheY covers rows.
        /// </summary>
        private readonly GridTableLayoutCache cacheX = new GridTableLayoutCache();
        private readonly GridTableLayoutCache cacheY = new GridTableLayoutCache();

        /// <summary>
        /// Starts true so the first measure and layout compute the caches; CalculateLayout clears
        /// it, while adding cells, Clear and InvalidateMeasure set it again.
        /// </summary>
        internal bool isLayoutInvalid = true;

        #endregion Fields

        #region constructor

        /// <summary>
        /// Copies ROW_HEIGHT_DEFAULT into DefaultRowHeight once, so later changes to the style
        /// value do not reach an existing grid unless DefaultRowHeight is set again.
        /// </summary>
        public GridTable(IWindowContext window_context)
        {
            _window_context = window_context;

            this.DefaultRowHeight = ROW_HEIGHT_DEFAULT;

            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.VerticalOptions = LayoutOptions.FillAndExpand;
        }

        #endregion constructor

        #region private methods

        /// <summary>
        /// Pads the column and row definitions with GridLength.Auto up to countColumns and
        /// countRows, and leaves longer arrays as they are. This keeps lookups by column or row
        /// index below those counts in range. For example, 2 column definitions and countColumns 4
        /// yield the two originals followed by two Auto entries.
        /// </summary>
        private void _fixSizeDefinitions()
        {
            if (this.countColumns > this.columnDefinitions.Length)
                this.columnDefinitions = this.columnDefinitions.Concat(Enumerable.Repeat(GridLength.Auto, this.countColumns - this.columnDefinitions.Length)).ToArray();
            if (this.countRows > this.rowDefinitions.Length)
                this.rowDefinitions = this.rowDefinitions.Concat(Enumerable.Repeat(GridLength.Auto, this.countRows - this.rowDefinitions.Length)).ToArray();
        }

        #endregion private methods

        #region public methods

        /// <summary>
        /// Adds each row in order through AutoDetect, so the rows receive consecutive indexes
        /// starting at the current row count.
        /// </summary>
        public void SetContentFromXaml(params GridRow[] children)
        {
            foreach (var child in children)
            {
                this.AutoDetect = child;
            }
        }

        /// <summary>
        /// Write-only target of the XAML content property; values that are not a GridRow are
        /// ignored. The row gets this grid as parent and the next free row index before
        /// PushToParent runs, and countRows grows by one. For example, the third row added to an
        /// empty grid gets index 2.
        /// </summary>
        public object AutoDetect
        {
            set
            {
                if (value is GridRow row)
                {
                    row.parent = this;
                    row.RowIndex = this.countRows;
                    this.countRows++;

                    row.PushToParent();
                }
            }
        }

        public void Add(GridRow row)
        {
            this.AutoDetect = row;
        }

        /// <summary>
        /// Wraps the given cells in a new GridRow, in the order passed, and appends it as the next
        /// row.
        /// </summary>
        public void Add(params GridCell[] cells)
        {
            var row = new GridRow(_window_context);
            foreach (var cell in cells)
                row.Add(cell);
            this.AutoDetect = row;
        }

        /// <summary>
        /// Removes children from the last index down, then resets the cell lookup, counts and
        /// definitions and marks the layout invalid. With both counts at zero, the padding call
        /// leaves the definitions empty.
        /// </summary>
        public void Clear()
        {
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                this.Children.RemoveAt(i);
            }

            this.cells.Clear();
            this.countRows = 0;
            this.countColumns = 0;
            this.columnDefinitions = new GridLength[] { };
            this.rowDefinitions = new GridLength[] { };
            this.isLayoutInvalid = true;

            _fixSizeDefinitions();
        }

        #endregion public methods

        #region internal methods

        /// <summary>
        /// Registers a cell under its current column and row index. A second cell at the same
        /// position replaces the lookup entry, while both cells stay in Children. Definitions are
        /// padded before the child is added, and the layout is marked invalid so the next pass
        /// recomputes sizes.
        /// </summary>
        internal void InternalAdd(GridCell cell)
        {
            this.cells[new Size(cell.ColumnIndex, cell.RowIndex)] = cell;

            if (DEBUG_GRIDTABLE)
            {
                Log.Debug("add cell: {0}x{1}", cell.ColumnIndex, cell.RowIndex);
            }

            this._fixSizeDefinitions();

            this.Children.Add(cell);

            isLayoutInvalid = true;
        }

        #endregion internal methods

        #region private methods

        /// <summary>
        /// Returns null when no cell is registered at column x, row y.
        /// </summary>
        private GridCell getCell(int x, int y)
        {
            var position = new Size(x, y);
            if (this.cells.ContainsKey(position))
                return this.cells[position];
            return null;
        }

        #endregion private methods

        #region protected methods

        /// <summary>
        /// Ignores negative sizes. It calls the base implementation, which leads on to
        /// LayoutChildren, only when width or height differs from the last allocated value by at
        /// least one unit or the layout is invalid; smaller changes keep the current arrangement.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if (width > -1 && height > -1)
            {
                if (Math.Abs(width - this.cacheX.TotalAllocated) >= 1
                 || Math.Abs(height - this.cacheY.TotalAllocated) >= 1
                 || this.isLayoutInvalid)
                {
                    cacheX.TotalAllocated = width;
                    cacheY.TotalAllocated = height;

                    if (DEBUG_GRIDTABLE)
                    {
                        Log.Debug("OnSizeAllocated: {0}x{1}", width, height);
                    }

                    base.OnSizeAllocated(width, height);
                }

            }
        }

        /// <summary>
        /// Recomputes the caches only when the size differs from the last layout by at least one
        /// unit or the layout is invalid, and stores size and origin for RecalculateLayout. Each
        /// GridCell is then placed at the origin plus its cached column and row offsets, with a
        /// size summed over its span, whether or not the caches were rebuilt. Children that are not
        /// GridCell are not placed here.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (DEBUG_GRIDTABLE)
            {
                Log.Debug("LayoutChildren ({0}, {1}, {2}, {3}) ; Width={4}, Height={5}",
                                                           x, y, width, height, this.Width, this.Height);
            }

            if (width > -1 && height > -1)
            {
                if (Math.Abs(width - cacheX.TotalLayout) >= 1 ||
                    Math.Abs(height - cacheY.TotalLayout) >= 1 ||
                    this.isLayoutInvalid)
                {
                    cacheX.TotalLayout = width;
                    cacheY.TotalLayout = height;

                    cacheX.TotalLayoutOffset = x;
                    cacheY.TotalLayoutOffset = y;

                    this.CalculateLayout(width, height);
                }
            }

            foreach (var cell in this.Children.OfType<GridCell>())
            {
                Rectangle childRegion = new Rectangle(x + CachedX(this, cell),
                                                      y + CachedY(this, cell),
                                                      CachedWidth(this, cell),
                                                      CachedHeight(this, cell));
                LayoutChildIntoBoundingRegion(cell, childRegion);
            }
        }

        /// <summary>
        /// Sets the flag before the base call so the next measure, allocation and layout all
        /// rebuild the caches.
        /// </summary>
        protected override void InvalidateMeasure()
        {
            this.isLayoutInvalid = true;
            base.InvalidateMeasure();
        }

        /// <summary>
        /// Repeats the last layout using the size and origin stored by LayoutChildren; it does
        /// nothing until a layout with positive width and height has run.
        /// </summary>
        private void RecalculateLayout()
        {
            var width = cacheX.TotalLayout;
            var height = cacheY.TotalLayout;
            var x = cacheX.TotalLayoutOffset;
            var y = cacheY.TotalLayoutOffset;
            if (width > 0 && height > 0)
            {
                this.CalculateLayout(width, height);

                foreach (var cell in this.Children.OfType<GridCell>())
                {
                    Rectangle childRegion = new Rectangle(x + CachedX(this, cell),
                                                          y + CachedY(this, cell),
                                                          CachedWidth(this, cell),
                                                          CachedHeight(this, cell));
                    LayoutChildIntoBoundingRegion(cell, childRegion);
                }
            }
        }

        #endregion protected methods

        #region public methods

        /// <summary>
        /// In that first or invalid case, the constraints go through Clamp with bounds 100 to 500
        /// for width and 1000 to 5000 for height before a layout is computed. The returned request
        /// is the total width and height from the most recent CalculateLayout, which may come from
        /// an earlier pass.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            if (DEBUG_GRIDTABLE)
            {
                Log.Debug("OnMeasure ({0}, {1})", widthConstraint, heightConstraint);
            }

            // Allocated dimension were not set yet, first OnMeasure call
            if (cacheX.TotalAllocated <= 1 || cacheY.TotalAllocated <= 1 || this.isLayoutInvalid)
            {
                CalculateLayout(widthConstraint.Clamp(100, 500), heightConstraint.Clamp(1000, 5000));
                // Steps from measuring are tentative; layout must compute them again for the real size.
                this.isLayoutInvalid = true;
            }

            var size = new Size(cacheX.TotalRequest, cacheY.TotalRequest);

            if (DEBUG_GRIDTABLE)
            {
                Log.Debug("OnMeasure => result: {0}x{1}", size.Width, size.Height);
            }

            return new SizeRequest(size);
        }

        public void Invalidate()
        {
        }

        /// <summary>
        /// Explicit interface members let holders of IGridTableInternal invalidate measuring or
        /// re-run the last layout without these operations appearing on the public surface.
        /// </summary>
        void IGridTableInternal.GridTableInternal_Invalidate() => this.InvalidateMeasure();

        void IGridTableInternal.GridTableInternal_RecalculateLayout() => this.RecalculateLayout();

        #endregion public methods

        #region constants

        /// <summary>
        /// Read from AppStyleBase.BaseElementHeight on every access.
        /// </summary>
        public static double ROW_HEIGHT_DEFAULT => AppStyleBase.BaseElementHeight;

        #endregion constants

        #region properties

        public int CountRows => this.countRows;
        public int CountColumns => this.countColumns;

        public GridCell GetCell(int x, int y) => this.getCell(x, y);

        /// <summary>
        /// Replaces the column definitions with the parsed list, then pads with Auto up to the
        /// column count; for example, "100,*" on a four-column grid gives 100, one star, Auto,
        /// Auto.
        /// </summary>
        public string ColumnWidth
        {
            set
            {
                this.columnDefinitions = this._parseGridLength(value);
                this._fixSizeDefinitions();
            }
        }

        /// <summary>
        /// Same as ColumnWidth, applied to rows.
        /// </summary>
        public string RowHeight
        {
            set
            {
                this.rowDefinitions = this._parseGridLength(value);
                this._fixSizeDefinitions();
            }
        }

        /// <summary>
        /// Height used for an Auto row when a cell reports a SimplifiedMeasureHeight below 1.
        /// </summary>
        public double DefaultRowHeight { get; set; }

        /// <summary>
        /// Accepts numbers separated by commas, semicolons or spaces. One number sets both gaps,
        /// two or more set SpacingX and SpacingY from the first two, and an empty value changes
        /// nothing. Parse errors are logged: with "5 x", SpacingX is already 5 when parsing the
        /// second part fails, so SpacingY keeps its old value.
        /// </summary>
        public string Spacing
        {
            set
            {
                try
                {
                    var parts = value.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 1)
                    {
                        this.SpacingX = this.SpacingY = double.Parse(parts[0]);
                    }
                    else if (parts.Length >= 2)
                    {
                        this.SpacingX = double.Parse(parts[0]);
                        this.SpacingY = double.Parse(parts[1]);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("value = {0}, exception: {1}", value, ex.Message);
                }
            }
        }

        #endregion properties

        #region XAML setters

        /// <summary>
        /// Thin forwarders to the matching properties.
        /// </summary>
        public void SetColumnWidthFromXaml(string value) => this.ColumnWidth = value;
        public void SetRowHeightFromXaml(string value) => this.RowHeight = value;
        public void SetSpacingFromXaml(string value) => this.Spacing = value;

        public void SetSpacingXFromXaml(double value) => this.SpacingX = value;
        public void SetSpacingYFromXaml(double value) => this.SpacingY = value;
        public void SetDefaultRowHeightFromXaml(double value) => this.DefaultRowHeight = value;

        #endregion XAML setters

        #region private methods

        /// <summary>
        /// Splits on commas, semicolons and spaces and converts each entry. "*" becomes one star,
        /// an entry ending in "*" such as "2*" becomes that many stars, "auto" in any case becomes
        /// Auto, and any other entry is read as an absolute length. Entries that fail to parse are
        /// logged and become Auto, so "100, 2*, x" yields 100 absolute, 2 star and Auto.
        /// </summary>
        private GridLength[] _parseGridLength(string text)
        {
            return text.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                       .Select(value =>
                       {
                           try
                           {
                               if (value.IsAny("*"))
                                   return new GridLength(1, GridUnitType.Star);
                               if (value.EndsWith("*"))
                                   return new GridLength(double.Parse(value.Replace("*", "")), GridUnitType.Star);
                               if (value.ToLowerInvariant().IsAny("auto", ""))
                                   return GridLength.Auto;
                               return new GridLength(double.Parse(value), GridUnitType.Absolute);
                           }
                           catch (Exception ex)
                           {
                               Log.Error("value = {0}, exception: {1}", value, ex.Message);
                               return GridLength.Auto;
                           }
                       })
                       .ToArray();
        }

        /// <summary>
        /// Returns the cached offset of the cell's column, or 0 when no layout has been computed or
        /// the column lies beyond the cached array.
        /// </summary>
        private static double CachedX(GridTable grid, GridCell cell)
        {
            var actualOffsets = grid.cacheX.actualOffsets;
            var x = cell.ColumnIndex;
            if (actualOffsets == null || x >= actualOffsets.Length)
                return 0;
            return actualOffsets[x];
        }

        private static double CachedY(GridTable grid, GridCell cell)
        {
            var actualOffsets = grid.cacheY.actualOffsets;
            var y = cell.RowIndex;
            if (actualOffsets == null || y >= actualOffsets.Length)
                return 0;
            return actualOffsets[y];

        }

        /// <summary>
        /// Adds the cached widths of all columns the cell spans, counting missing ones as 0, plus
        /// one SpacingX per gap between them; spanning columns of 100 and 93.3 with spacing 10
        /// gives 203.3.
        /// </summary>
        private static double CachedWidth(GridTable grid, GridCell cell)
        {
            var actualSteps = grid.cacheX.actualSteps;
            var width = 0.0;
            for (int x = cell.ColumnIndex; x < cell.ColumnIndex + cell.ColumnSpan; x++)
                width += actualSteps != null && x < actualSteps.Length ? actualSteps[x] : 0;
            width += (cell.ColumnSpan - 1) * grid.SpacingX;

            return width;
        }

        /// <summary>
        /// Vertical counterpart of CachedWidth, summing row heights over RowSpan plus RowSpan - 1
        /// gaps.
        /// </summary>
        private static double CachedHeight(GridTable grid, GridCell cell)
        {
            var actualSteps = grid.cacheY.actualSteps;
            var height = 0.0;
            for (int y = cell.RowIndex; y < cell.RowIndex + cell.RowSpan; y++)
                height += actualSteps != null && y < actualSteps.Length ? actualSteps[y] : 0;
            height += (cell.RowSpan - 1) * grid.SpacingY;

            return height;
        }

        /// <summary>
        /// Width a single-column cell asks for. An absolute column gives its value, and an Auto
        /// column gives the cell's SimplifiedMeasureWidth, or 100 when that is below 1; both are
        /// capped at the total width. A star column returns -1, which CalculateLayout reads as
        /// proportional.
        /// </summary>
        private static double CalcFixedWidth(GridTable grid, GridCell cell, double totalLayout)
        {
            var l = grid.columnDefinitions[cell.ColumnIndex];

            if (l.IsAbsolute)
            {
                return Math.Min(totalLayout, l.Value);
            }
            else if (l.IsAuto)
            {
                var w = cell.SimplifiedMeasureWidth >= 1 ? cell.SimplifiedMeasureWidth
                                                         : 100;
                return Math.Min(totalLayout, w);
            }
            return -1;
        }

        /// <summary>
        /// Same rule as CalcFixedWidth for rows, falling back to DefaultRowHeight instead of 100.
        /// </summary>
        private static double CalcFixedHeight(GridTable grid, GridCell cell, double totalLayout)
        {
            var l = grid.rowDefinitions[cell.RowIndex];

            if (l.IsAbsolute)
            {
                return Math.Min(totalLayout, l.Value);
            }
            else if (l.IsAuto)
            {
                var h = cell.SimplifiedMeasureHeight >= 1 ? cell.SimplifiedMeasureHeight
                                                          : grid.DefaultRowHeight;
                return Math.Min(totalLayout, h);
            }
            return -1;
        }

        /// <summary>
        /// Computes each axis in two passes. The first finds the fixed size of every column from
        /// its visible single-span cells; the second assigns each column its offset and gives
        /// columns still at -1 a proportional share. Rows are computed the same way with their own
        /// spacing rule, and the results are written to cacheX and cacheY.
        /// </summary>
        private void CalculateLayout(double width, double height)
        {
            if (DEBUG_GRIDTABLE)
            {
                DK_Benchmark.Start(nameof(CalculateLayout));
            }

            if (DEBUG_GRIDTABLE)
            {
                Log.Debug("CalculateLayout: Start: " + this.Parent?.GetType().Name + " in " + this.Parent?.Parent?.GetType().Name
                                    + " in " + this.Parent?.Parent?.Parent?.GetType().Name + " in "
                                    + this.Parent?.Parent?.Parent?.Parent?.GetType().Name
                                    + " in " + this.Parent?.Parent?.Parent?.Parent?.Parent?.GetType().Name
                                    + ", children:" + this.Children.Select(c => (c as GridCell)?.Content?.GetType().Name ?? "null").Join(", "));
            }

            // Cleared before computing; OnMeasure sets it back after its tentative pass.
            this.isLayoutInvalid = false;

            // Fill DataRequest
            cacheX.SumStar = Math.Max(1, this.columnDefinitions.Sum(d => d.IsStar ? d.Value : 0));
            // SumAbsolute totals the absolute column lengths; SumStar above is floored at 1, so a
            // grid with no star columns stores 1 rather than 0.
            cacheX.SumAbsolute = this.columnDefinitions.Sum(d => d.IsAbsolute ? d.Value : 0);

            cacheY.SumStar = Math.Max(1, this.rowDefinitions.Sum(d => d.IsStar ? d.Value : 0));
            cacheY.SumAbsolute = this.rowDefinitions.Sum(d => d.IsAbsolute ? d.Value : 0);
            // Counts grow to the number of definitions, so defined but empty columns and rows are
            // still laid out.
            this.countColumns = Math.Max(countColumns, this.columnDefinitions.Length);
            this.countRows = Math.Max(countRows, this.rowDefinitions.Length);

            //
            // Calc 'FIXED SIZED' columns steps
            //
            var fixedSteps = new List<double>();
            var actualOffsets = new List<double>();
            var actualSteps = new List<double>();

            for (int i = 0; i < this.countColumns; i++)
            {
                // -1 means no size has been decided yet; it survives only when no visible
                // single-span cell gives a fixed size, and then the column is sized
                // proportionally.
                double max = -1;

                // A column without any visible cell whose content is absent or visible collapses
                // to 0 instead.
                if (Enumerable.Range(0, countRows).Select(j => this.getCell(i, j)).None(c => c != null && c.IsVisible && (c.Content == null || c.Content.IsVisible)))
                {
                    max = 0;
                }

                for (int j = 0; j < this.countRows; j++)
                {
                    var cell = this.getCell(i, j);
                    // Cells spanning several columns are left out so they do not stretch a single
                    // column; hidden cells and cells with hidden content count for nothing.
                    if (cell != null && cell.ColumnSpan== 1 && cell.IsVisible)
                    {
                        if (cell.Content == null || cell.Content.IsVisible)
                            max = Math.Max(max, CalcFixedWidth(this, cell, width));
                    }
                }
                fixedSteps.Add(max);
            }

            // Append empty columns
            for (int i = this.countColumns; i < this.columnDefinitions.Length; i++)
            {
                fixedSteps.Add(-1);
            }

            //
            // Calc dynamic (proportional) columns steps and total width
            //
            for (int k = 0; k < this.countColumns; k++)
            {
                // Offset is the sum of earlier widths plus one SpacingX per earlier column wider
                // than 0, so collapsed columns add no gap. With widths 100 and 93.3 and spacing
                // 10, the third column starts at 213.3.
                double actualOffset = actualSteps.Sum() + Enumerable.Count(actualSteps, s => s > 0)  * this.SpacingX;
                double actual = fixedSteps[k];

                if (actual < 0)
                {
                    var desired = this.columnDefinitions[k];

                    // Example: definitions 100, * and 2* with width 400 and spacing 10 give fixed
                    // steps 100, -1, -1. The remaining width is 400 - 100 - 2 * 10 = 280 and the
                    // star sum is 3, so the two star columns get 93.3 and 186.7.
                    var remainingWidth = Math.Max(0,
                        width - fixedSteps.Sum(s => s >= 0 ? s : 0) - (countColumns - 1) * this.SpacingX);
                    // The star sum adds the definition values of every column still at -1,
                    // including the current one.
                    var nStarsSum = this.columnDefinitions.Select((l2, n2) => fixedSteps[n2] == -1 ? l2.Value : 0).Sum();
                    actual = remainingWidth / nStarsSum * desired.Value;
                }
                actualOffsets.Add(actualOffset);
                actualSteps.Add(actual);
            }

            cacheX.actualOffsets = actualOffsets.ToArray();
            cacheX.actualSteps = actualSteps.ToArray();

            // Requested width is the sum of all widths plus one gap between each pair of adjacent
            // columns; the example gives 380 + 20 = 400.
            cacheX.TotalRequest = actualSteps.Sum() + (actualSteps.Count - 1) * this.SpacingX;

            if (DEBUG_GRIDTABLE)
            {
                Log.Debug("CalculateLayout: X: fixedSteps = {0}", fixedSteps.Join(", "));
                Log.Debug("CalculateLayout: X: actualOffsets = {0}", actualOffsets.Join(", "));
                Log.Debug("CalculateLayout: X: actualSteps = {0}", actualSteps.Join(", "));
            }

            if (DEBUG_GRIDTABLE)
            {
                Log.Debug("CalculateLayout: Middle");
            }

            //
            // Calc 'FIXED SIZED' rows steps
            //
            fixedSteps = new List<double>();
            actualOffsets = new List<double>();
            actualSteps = new List<double>();

            for (int j = 0; j < this.countRows; j++)
            {
                double max = -1;

                // As with columns, a row with no visible cell collapses to 0, and single-span
                // cells decide the fixed height.
                if (Enumerable.Range(0, countColumns).Select(i => this.getCell(i, j)).None(c => c != null && c.IsVisible && (c.Content == null || c.Content.IsVisible)))
                {
                    max = 0;
                }

                for (int i = 0; i < this.countColumns; i++)
                {
                    var cell = this.getCell(i, j);
                    if (cell != null && cell.RowSpan == 1 && cell.IsVisible)
                    {
                        if (cell.Content == null || cell.Content.IsVisible)
                            max = Math.Max(max, CalcFixedHeight(this, cell, height));
                    }
                }

                fixedSteps.Add(max);
            }

            // Append empty rows
            for (int i = this.countRows; i < this.rowDefinitions.Length; i++)
            {
                fixedSteps.Add(-1);
            }

            //
            // Calc dynamic (proportional) rows steps and total height
            //
            for (int k = 0; k < this.countRows; k++)
            {
                // Same offset rule as for columns, using SpacingY.
                double actualOffset = actualSteps.Sum() + Enumerable.Count(actualSteps, s => s > 0) * this.SpacingY;
                double actual = fixedSteps[k];

               if (actual < 0)
               {
                   var desired = this.rowDefinitions[k];

                   // Here the gaps subtracted are one fewer than the number of rows whose fixed
                   // height is not 0, so collapsed rows take no gap from the remaining height;
                   // three rows with one collapsed and spacing 10 subtract 10.
                   var remainingWidth = Math.Max(0, height - fixedSteps.Where(s => s >= 0).Sum() - (System.Linq.Enumerable.Sum(rowDefinitions.Select((l2, n2) => fixedSteps[n2] == 0 ? 0 : 1)) - 1) * this.SpacingY);
                   var nStarsSum = this.rowDefinitions.Select((l2, n2) => fixedSteps[n2] == -1 ? l2.Value : 0).Sum();
                   actual = remainingWidth / nStarsSum * desired.Value;
               }
                actualOffsets.Add(actualOffset);
                actualSteps.Add(actual);
            }

            cacheY.actualOffsets = actualOffsets.ToArray();
            cacheY.actualSteps = actualSteps.ToArray();

            // Requested height follows the same rule as the width, summing every row and adding a
            // gap between each pair of adjacent rows.
            cacheY.TotalRequest = actualSteps.Sum() + (actualSteps.Count - 1) * this.SpacingY;

            if (DEBUG_GRIDTABLE)
            {
                Log.Debug("CalculateLayout: Y: fixedSteps = {0}", fixedSteps.Join(", "));
                Log.Debug("CalculateLayout: Y: actualOffsets = {0}", actualOffsets.Join(", "));
                Log.Debug("CalculateLayout: Y: actualSteps = {0}", actualSteps.Join(", "));
            }

            if (DEBUG_GRIDTABLE)
            {
                Log.Debug("CalculateLayout: Stop");
            }

            if (DEBUG_GRIDTABLE)
            {
                DK_Benchmark.Stop(nameof(CalculateLayout));
            }
        }

        #endregion private methods
    }
}
