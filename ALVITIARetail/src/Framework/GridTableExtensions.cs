/*
 * Extension methods that start at an element and walk up its Parent chain to the nearest element
 * implementing IGridTableInternal, the element itself included. They ask that table to invalidate,
 * or to invalidate and then recalculate its layout; if no such element is found, nothing happens.
 */
using Xamarin.Forms;

using ALVITIA.Forms;
using ALVITIA.Framework;

namespace ALVITIA.Framework
{
    public static class GridTableExtensions
    {
        public static void InvalidateGridTable(this Element element)
        {
            while (element != null)
            {
                if (element is IGridTableInternal gridtable)
                {
                    gridtable.GridTableInternal_Invalidate();
                    return;
                }
                element = element.Parent;
            }
        }

        /// <summary>
        /// Stops at the nearest table, so outer tables around a nested one are not touched.
        /// </summary>
        public static void RecalculateGridTable(this Element element)
        {
            while (element != null)
            {
                if (element is IGridTableInternal gridtable)
                {
                    gridtable.GridTableInternal_Invalidate();
                    gridtable.GridTableInternal_RecalculateLayout();
                    return;
                }
                element = element.Parent;
            }
        }
    }
}
