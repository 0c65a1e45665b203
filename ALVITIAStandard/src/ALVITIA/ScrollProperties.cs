using System.Windows.Input;
using Xamarin.Forms;

namespace ALVITIA
{
    /// <summary>
    /// A command a scrolling view runs on each scroll with the old and new vertical position
    /// (e.g. to hide a toolbar while the user scrolls down).
    /// </summary>
    public static class ScrollProperties
    {
        public static readonly BindableProperty ScollInterceptionCommandProperty =
            BindableProperty.CreateAttached("ScollInterceptionCommand", typeof(ICommand), typeof(ScrollProperties), null);

        public static ICommand GetScollInterceptionCommand(this BindableObject bindable) => (ICommand)bindable.GetValue(ScollInterceptionCommandProperty);
    }

    public sealed class ScollInterceptionEventArgs : System.EventArgs
    {
        public double ScrollPositionVerticalOld { get; set; }
        public double ScrollPositionVerticalNew { get; set; }
    }
}
