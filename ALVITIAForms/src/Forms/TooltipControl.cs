/*
 * Hovering control that shows the given content with 10 units of padding.
 */
namespace ALVITIA.Forms
{
  public sealed class TooltipControl : HoveringBaseControl
  {
    public TooltipControl(IWindowContext window_context, Xamarin.Forms.View content) : base(window_context, content)
    {
      Padding = new Xamarin.Forms.Thickness(10);
    }
  }
}
