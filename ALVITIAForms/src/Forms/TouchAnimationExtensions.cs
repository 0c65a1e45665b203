/*
 * Factory that returns a new box-based touch animation for the given window context.
 */
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  public static class TouchAnimationExtensions
  {
    public static ITouchAnimation Create(IWindowContext window_context)
    {
      Platform.Is(UserInterface.Droid);
      return new TouchAnimation_Primitive(window_context);
    }
  }
}
