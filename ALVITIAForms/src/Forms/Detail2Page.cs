/*
 * Content page for the second detail pane. It hosts a DetailLayout whose toolbar is created by the
 * IToolbarService registered on the wrapper. SetPage swaps the current page inside the layout,
 * copies the page's background, and then tells the toolbar which pages were swapped. Orientation
 * changes are forwarded only to the current page.
 */
using System;
using ALVITIA.Logging;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  public sealed class Detail2Page : ContentPage, IWindowContextReference
  {
    private readonly IWindowContext _window_context;
    private readonly BaseDetailToolbar _toolbar;
    private readonly DetailLayout _layout;

    public Wrapper Wrapper
    {
      get
      {
        return _window_context.Wrapper;
      }
    }

    public Detail2Page(IWindowContext window_context)
    {
      _window_context = window_context;
      _toolbar = this.Wrapper.Get<IToolbarService>().CreateDetail2Toolbar(window_context);
      _layout = new DetailLayout(window_context);

      _layout.Children.Add(_toolbar);

      this.Content = _layout;
    }

    IWindowContext IWindowContextReference.GetWindowContext() => _window_context;

    public void SendDeviceOrientationChanged(DeviceOrientation device_orientation)
    {
      _page_current?.SendDeviceOrientationChanged(device_orientation);
    }

    private BasePageControl _page_current;
    public void SetPage(BasePageControl new_page)
    {
      // Size-driven layout of the DetailLayout is suspended while children are added and removed,
      // and re-enabled after the try block.
      _layout.IsLayoutEnabled = false;
      try
      {
        var page_old = _page_current;
        _page_current = new_page;
        // A null page clears the current page, removes the old one and still notifies the toolbar,
        // with null as the new page.
        if (new_page != null)
        {
          new_page.VerticalOptions = LayoutOptions.FillAndExpand;
          new_page.TranslationX = 0;
          _layout.Children.Add(new_page);
          this.BackgroundColor = new_page.BackgroundColor;
          // On macOS the layout takes the toolbar background instead of the page background.
          _layout.BackgroundColor = global::Platform.Is(OperatingSystem.MacOS) ? AppStyleBase.ToolbarBackgroundColor : new_page.BackgroundColor;
        }
        if (page_old != null)
        {
          _layout.Children.Remove(page_old);
        }
        _toolbar.SendPageChanged(page_old, new_page);
      }
      catch (Exception ex)
      {
        // Exceptions are logged as fatal and not rethrown, so the layout is re-enabled even when
        // the swap fails.
        Log.Fatal(ex);
      }
      _layout.IsLayoutEnabled = true;
    }
  }
}
