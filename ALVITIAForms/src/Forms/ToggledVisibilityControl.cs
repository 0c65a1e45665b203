/*
 * Layout that places every child added through AddChild in the same full rectangle, showing only
 * the one chosen by SetChildVisible. Its measured size is the largest child width and height, with
 * a minimum of 20 by 20.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Forms
{
  public sealed class ToggledVisibilityControl : Layout<View>
  {
    List<View> _children = new List<View>();


    /// <summary>
    /// Only views added here are measured, laid out and toggled, because those steps walk _children
    /// rather than Children.
    /// </summary>
    public void AddChild(View view)
    {
      _children.Add(view);
      Children.Add(view);
    }

    public void SetChildVisible(View view)
    {
      // A view that was never added through AddChild is ignored, and the current visibility stays
      // unchanged.
      if (_children.Any(c => c == view))
      {
        foreach (var child in _children)
        {
          if (child == view)
          {
            DeclarationScope.IsVisible[child] = true;
          }
          else
          {
            DeclarationScope.IsVisible[child] = false;
          }
        }
      }
    }

    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
    {
      // Hidden children are measured too. For example, children of 50×10 and 30×40 give a request
      // of 50×40.
      double w = 20;
      double h = 20;
      foreach (var child in _children)
      {
        var r = child.Measure(widthConstraint, heightConstraint).Request;
        if (r.Height > h)
        {
          h = r.Height;
        }

        if (r.Width > w)
        {
          w = r.Width;
        }
      }

      return new SizeRequest(new Size(w, h));
    }

    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      foreach (var child in _children)
      {
        child.Layout(new Rectangle(x, y, width, height));
      }
    }
  }
}
