/*
 * Renders a MaterialFrame on Android so its shadow depth follows the element's Elevation.
 * Elevation is applied when a new element attaches and whenever a property named "Elevation"
 * changes, and each time the same value goes to both the renderer and its native control.
 */
using System.ComponentModel;
using Xamarin.Forms;
using ALVITIA.Forms;
using Xamarin.Forms.Platform.Android;
using Context = Android.Content.Context;
using View = Android.Views.View;
using ViewCompat = AndroidX.Core.View.ViewCompat;

namespace ALVITIA.PlatformAndroid
{
  public class AndroidMaterialFrameRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
  {
    public AndroidMaterialFrameRenderer(Context context) : base(context) { }

    MaterialFrame MaterialFrame => (MaterialFrame)Element;

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      base.OnElementPropertyChanged(sender, e);
      if (e.PropertyName == "Elevation")
        UpdateElevation();
    }

    protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
    {
      base.OnElementChanged(e);

      if (e.NewElement == null)
        return;

      UpdateElevation();
    }

    void UpdateElevation()
    {
      // An empty StateListAnimator replaces any state-driven animator, which Android can use to
      // change elevation on press and so overwrite the values set below.
      Control.StateListAnimator = new Android.Animation.StateListAnimator();
      ViewCompat.SetElevation(this, (float)MaterialFrame.Elevation);
      ViewCompat.SetElevation(Control, (float)MaterialFrame.Elevation);
    }
  }
}
