using Android.Content;
using Android.Views;
using Android.Views.InputMethods;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// Shows and hides the soft keyboard for a view through the input method manager.
    /// </summary>
    public static class KeyboardManager
    {
        private static InputMethodManager _manager(View view)
            => view?.Context?.GetSystemService(Context.InputMethodService) as InputMethodManager;

        /// <summary>
        /// Without <paramref name="force"/> only a keyboard the system opened implicitly is hidden.
        /// </summary>
        public static void HideKeyboard(View view, bool force)
        {
            _manager(view)?.HideSoftInputFromWindow(view.WindowToken, force ? HideSoftInputFlags.None : HideSoftInputFlags.ImplicitOnly);
        }

        /// <summary>
        /// The view takes the focus first, as the keyboard types into the focused view.
        /// </summary>
        public static void ShowKeyboard(View view)
        {
            if (view == null)
                return;
            view.RequestFocus();
            _manager(view)?.ShowSoftInput(view, ShowFlags.Implicit);
        }
    }
}
