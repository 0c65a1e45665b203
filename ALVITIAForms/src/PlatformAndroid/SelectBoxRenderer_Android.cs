/*
 * Renders a SelectBox on Android as a SelectBoxView that shows the element's display text over a
 * background from HardcodedDrawables. The native view is created when the first element attaches.
 * Later element swaps reuse it with fresh drawables. The initial attach and any change to render
 * state, text, options or the custom command refresh the background, padding, minimum height and
 * font size, as well as the displayed text.
 */
using Android.Content;
using Android.Graphics;
using ALVITIA.Forms;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace ALVITIA.PlatformAndroid
{
  public sealed class SelectBoxRenderer_Android : ViewRenderer<SelectBox, SelectBoxView>
  {
    public SelectBoxRenderer_Android(Context context) : base(context)
    {
      AutoPackage = false;
    }

    /// <summary>
    /// This is replaced when the renderer moves to a different element, so each element starts from
    /// a new instance.
    /// </summary>
    private HardcodedDrawables drawables = new HardcodedDrawables();

    protected override void OnElementChanged(ElementChangedEventArgs<SelectBox> e)
    {
      DK_Benchmark.StartMethod();
      base.OnElementChanged(e);

      if (e.NewElement != null)
      {
        if (e.OldElement == null)
        {
          var view = new SelectBoxView(Context);
          view.Gravity = Android.Views.GravityFlags.CenterVertical;
          view.SetTextColor(Color.FromHex("#282828").ToAndroid());
          SetNativeControl(view);
        }
        else
        {
          drawables = new HardcodedDrawables();
        }
        _updateDisplayedText();
        _updateBackground();
      }
      DK_Benchmark.StopMethod();
    }
    
    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      DK_Benchmark.StartMethod();
      base.OnElementPropertyChanged(sender, e);
      if (Control != null)
      {
        if (e.PropertyName.IsAny(ALVITIA.Forms.Properties.ViewProperties.RenderStateProperty.PropertyName,
          TextBoxBaseControl.TextProperty.PropertyName,
          SelectBox.OptionsProperty.PropertyName,
          SelectBox.CustomCommandProperty.PropertyName))
        {
          _updateBackground();
          _updateDisplayedText();
        }
      }
      DK_Benchmark.StopMethod();
    }

    private void _updateBackground()
    {
      if (Element == null || Control == null)
        return;

      drawables.Apply(Control, Element);

      // ScaledDensity converts element units to pixels; e.g. at 2.0 a left padding of 8 becomes 16
      // px and the 40-unit minimum height becomes 80 px.
      float scale = Resources.DisplayMetrics.ScaledDensity;
      var padding = ALVITIA.Forms.Properties.ColorProperties.GetInnerPadding(Element);
      Control.SetPadding((int)(scale * padding.Left), (int)(scale * padding.Top), (int)(scale * padding.Right), (int)(scale * padding.Bottom));
      Control.SetMinHeight((int)(scale * 40));
      Control.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)Element.FontSize);
    }

    private void _updateDisplayedText()
    {
      // There are no null checks here; the callers reach this only after Control has been created
      // for a non-null element.
      Control.Text = Element.TextForDisplay;
    }

    /// <summary>
    /// This returns the first option whose Title equals text, or 0 when none matches, so a miss
    /// looks the same as a match at index 0.
    /// </summary>
    private static int IndexOfInt(Option[] values, string text)
    {
      for(int i = 0; i < values.Length; i++)
      {
        if (values[i].Title == text)
          return i;
      }
      return 0;
    }
  }
}
