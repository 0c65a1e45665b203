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
        public static readonly BindableProperty TouchStartedProperty = BindableProperty.CreateAttached("TouchStarted", typeof(Command<Point>), typeof(GestureProperties), null);
        public static readonly BindableProperty TouchMovedProperty = BindableProperty.CreateAttached("TouchMoved", typeof(Command<Point>), typeof(GestureProperties), null);
        public static readonly BindableProperty TouchStoppedProperty = BindableProperty.CreateAttached("TouchStopped", typeof(Command<Point>), typeof(GestureProperties), null);

        public static Command<Point> GetTouchStartedCommand(BindableObject view) => (Command<Point>)view.GetValue(TouchStartedProperty);
        public static Command<Point> GetTouchMovedCommand(BindableObject view) => (Command<Point>)view.GetValue(TouchMovedProperty);
        public static Command<Point> GetTouchStoppedCommand(BindableObject view) => (Command<Point>)view.GetValue(TouchStoppedProperty);
    }
}
