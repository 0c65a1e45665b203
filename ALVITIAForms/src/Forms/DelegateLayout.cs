/*
 * Layout with no sizing logic of its own; every layout pass hands the assigned rectangle to the
 * delegate given at construction.
 */
using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  public sealed class DelegateLayout : Xamarin.Forms.Layout<Xamarin.Forms.View>
  {
    private readonly IWindowContext _window_context;
    private readonly Wrapper _wrapper;
    private readonly LayoutChildrenDelegate _parent_delegate;

    public DelegateLayout(IWindowContext window_context, LayoutChildrenDelegate parent_delegate)
    {
      _window_context = window_context;
      _wrapper = window_context.Wrapper;
      _parent_delegate = parent_delegate;
    }
    protected override void LayoutChildren(Double x, Double y, Double width, Double height)
    {
      // With a null delegate, no child is positioned.
      _parent_delegate?.Invoke(x, y, width, height);
    }
  }
}
