using Xamarin.Forms;

namespace ALVITIA.Forms.ViewModels
{
    /// <summary>
    /// A list row that lays out its own children and is bound to an item of type T (null for any
    /// other binding context). Rows are reused, so SetupCell fills the row again on each binding.
    /// </summary>
    public abstract class CellTypedLayout<T> : Layout<View> where T : class
    {
        protected readonly IWindowContext _window_context;

        protected CellTypedLayout(IWindowContext window_context)
        {
            _window_context = window_context;
        }

        public new T BindingContext => base.BindingContext as T;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetupCell();
        }

        protected abstract void SetupCell();
    }
}
