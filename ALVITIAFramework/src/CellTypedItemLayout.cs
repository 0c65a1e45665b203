using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// List cell of a table row of type TValue whose subclass lays out its own Content; SetupCell
    /// fills it each time the cell is bound to an entry (BindingContext is that entry).
    /// </summary>
    public abstract class CellTypedItemLayout<TValue> : ContentView
    {
        protected readonly IWindowContext _window_context;
        protected readonly Wrapper _wrapper;

        protected CellTypedItemLayout(IWindowContext window_context)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;
        }

        /// <summary>
        /// The entry the cell shows; null while it is bound to anything else.
        /// </summary>
        public new TableItem<TValue> BindingContext => base.BindingContext as TableItem<TValue>;

        protected abstract void SetupCell();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetupCell();
        }
    }
}
