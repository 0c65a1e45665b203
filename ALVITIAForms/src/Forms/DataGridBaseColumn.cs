/*
 * Holds a data-grid column's settings as public mutable fields: widths, property accessors for
 * value, display, footer, validity, background colour and tooltip, a popup factory, filters,
 * footers, focus position, a read-only flag and header lines. Concrete columns implement
 * MakeCellModel to build the cell model for each rendered cell.
 */
using System;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using ALVITIA.Standard;
using ALVITIA.Expressions;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public abstract class DataGridBaseColumn
    {
        public int Width = 100;
        /// <summary>
        /// Defaults to 0 when unset.
        /// </summary>
        public int OverrideWidth;

        /// <summary>
        /// The only accessor created up front; the read-only accessors and the popup factory stay
        /// null until assigned.
        /// </summary>
        public DataGridBasePropertyAccess<string> PropertyValue = new DataGridBasePropertyAccess<string>();
        public DataGridBaseReadonlyPropertyAccess<string> PropertyValueForDisplay;
        public DataGridBaseReadonlyPropertyAccess<string> PropertyValueForFooter;
        public DataGridBaseReadonlyPropertyAccess<bool> PropertyIsInvalid;
        public DataGridBaseReadonlyPropertyAccess<Color> PropertyBackgroundColor;
        public DataGridBaseReadonlyPropertyAccess<string> PropertyValueTooltipText;

        public DataGridPopupControlFactory PropertyPopupControl;

        /// <summary>
        /// Defaults to a single NORMAL filter; Footer and Header default to empty arrays, not null.
        /// </summary>
        public DataGridFilterDefinition[] Filter = new DataGridFilterDefinition[]
        {
      new DataGridFilterDefinition{ Type = DataGridFilterType.NORMAL }
        };

        public DataGridEditFocusPosition FocusPosition;

        public DataGridFooterDefinition[] Footer = new DataGridFooterDefinition[0];

        public bool IsReadonly;

        public string HeaderTooltipText;

        public string[] Header = new string[0];

        public abstract DataGridBaseCell MakeCellModel(DataGridControl parent, DataGridRenderedCell rendered_cell, DataGridRenderedColumn column);
    }

    /// <summary>
    /// Adds no members; T only ties a column type to its cell type.
    /// </summary>
    public abstract class DataGridBaseColumn<T> : DataGridBaseColumn
      where T : DataGridBaseCell
    {

    }
}
