using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// A list row view with one content view. Rows are reused, so SetupCell fills the row again
    /// each time the list binds it to another item.
    /// </summary>
    public abstract class CellLayout : ContentView
    {
        protected readonly IWindowContext _window_context;

        protected CellLayout(IWindowContext window_context)
        {
            _window_context = window_context;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetupCell();
        }

        protected abstract void SetupCell();
    }
}
