using Xamarin.Forms;

namespace ALVITIA.Forms
{
  public class TouchEffect
  {
    public static readonly BindableProperty TouchHandlerProperty = BindableProperty.CreateAttached(
        propertyName: "TouchHandler",
        returnType: typeof(ITouchEffectEvents),
        declaringType: typeof(TouchEffect),
        defaultValue: default(ITouchEffectEvents));

    /// <summary>
    /// Get the touch handler for the given view.
    /// </summary>
    /// <param name="view">The view.</param>
    /// <returns>Touch handler.</returns>
    public static ITouchEffectEvents GetTouchHandler(BindableObject view)
    {
      // An element that implements the events itself is its own handler and takes precedence over
      // the attached property.
      if (view is ITouchEffectEvents events)
      {
        return events;
      }
      else
      {
        // Null when neither applies, and the Android effect then leaves the view alone.
        return (ITouchEffectEvents)view.GetValue(TouchEffect.TouchHandlerProperty);
      }
    }

    /// <summary>
    /// Set the touch handler for the given view.
    /// </summary>
    /// <param name="view">The view.</param>
    /// <param name="value">The value.</param>
    public static void SetTouchHandler(BindableObject view, ITouchEffectEvents value)
    {
      view.SetValue(TouchEffect.TouchHandlerProperty, value);
    }
  }
}
