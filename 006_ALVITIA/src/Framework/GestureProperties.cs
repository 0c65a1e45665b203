using System.Windows.Input;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Touch commands a view takes (start, move, stop of a touch, each with the touch point); the
    /// platform's touch effect reads them from the view and runs them.
    /// </summary>
    public static class GestureProperties
    {
        public static readonly BindableProperty TouchStartedProperty = BindableProperty.CreateAttached("TouchStarted", typeof(ICommand), typeof(GestureProperties), null);
        public static readonly BindableProperty TouchMovedProperty = BindableProperty.CreateAttached("TouchMoved", typeof(ICommand), typeof(GestureProperties), null);
        public static readonly BindableProperty TouchStoppedProperty = BindableProperty.CreateAttached("TouchStopped", typeof(ICommand), typeof(GestureProperties), null);

        public static ICommand GetTouchStartedCommand(BindableObject view) => (ICommand)view.GetValue(TouchStartedProperty);
        public static ICommand GetTouchMovedCommand(BindableObject view) => (ICommand)view.GetValue(TouchMovedProperty);
        public static ICommand GetTouchStoppedCommand(BindableObject view) => (ICommand)view.GetValue(TouchStoppedProperty);
    }
}
