using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// The page of a further desktop window: it shows whatever view is set as its content.
    /// </summary>
    public sealed class DesktopContentPage : PageControl
    {
        public DesktopContentPage(IWindowContext window_context) : base(window_context, string.Empty)
        {
            IsDeserializable = false;
        }

        public void SetContent(View view) => Content = view;

        /// <summary>
        /// Whether the page shows a view of type T that matches; that view is given out.
        /// </summary>
        public bool HasContent<T>(Func<T, bool> predicate, out T view) where T : View
        {
            if (Content is T content && predicate(content))
            {
                view = content;
                return true;
            }
            view = null;
            return false;
        }
    }
}
