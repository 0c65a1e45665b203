/*
 * Spacer cells for lists: each holds an otherwise empty EmptyCellLayout as its content, and
 * SetupCell does nothing, so binding data never changes it. The subclasses differ only in the
 * fixed height their constructors pass to _setHeight, either a literal value or one of the
 * AppStyle paddings.
 */
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public sealed class EmptyCellLayout : TextControl, IIntangibleControl
    {
        public EmptyCellLayout(IWindowContext window_context)
            : base(window_context)
        {
        }
    }

    public class EmptyCell : CellLayout
    {
        public EmptyCell(IWindowContext window_context)
            : base(window_context)
        {
            this.Content = new EmptyCellLayout(this._window_context);
        }

        protected override void SetupCell()
        {
        }

        /// <summary>
        /// Sets the same height request on the cell and on its content so that both ask for exactly
        /// this value. It relies on Content already existing, which holds because the EmptyCell
        /// constructor runs before any subclass constructor calls this.
        /// </summary>
        protected void _setHeight(int value)
        {
            this.HeightRequest = value;
            this.Content.HeightRequest = value;
        }
    }

    public class EmptySmallCell : EmptyCell
    {
        public EmptySmallCell(IWindowContext window_context)
            : base(window_context)
        {
            _setHeight(2);
        }
    }

    public class EmptyMediumCell : EmptyCell
    {
        public EmptyMediumCell(IWindowContext window_context)
            : base(window_context)
        {
            _setHeight(5);
        }
    }

    public class EmptyLargeCell : EmptyCell
    {
        public EmptyLargeCell(IWindowContext window_context)
            : base(window_context)
        {
            _setHeight(10);
        }
    }

    public class PagePaddingCell : EmptyCell
    {
        public PagePaddingCell(IWindowContext window_context)
            : base(window_context)
        {
            _setHeight(AppStyle.PagePadding);
        }
    }

    public class PaddingBottomCell : EmptyCell
    {
        public PaddingBottomCell(IWindowContext window_context)
            : base(window_context)
        {
            _setHeight(AppStyle.ListBottomPadding);
        }
    }
}
