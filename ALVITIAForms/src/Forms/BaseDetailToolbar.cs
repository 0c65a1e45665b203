/*
 * Abstract toolbar layout bound to one window context. It exposes that context's Wrapper and
 * declares the title, page, orientation and history notifications, which each concrete toolbar
 * handles in its own way.
 */
using System.Collections.Immutable;
using ALVITIA.Exceptions;
using ALVITIA.Standard;
using ALVITIA.Utils;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  /// <summary>
  /// The toolbar for all Detail views (iOS, Windows, Desktop, ...)
  /// is the abstract superclass for all toolbars.
  /// </summary>
  public abstract class BaseDetailToolbar : Layout<View>, IWindowContextReference
  {
    protected readonly IWindowContext _window_context;

    public Wrapper Wrapper => _window_context.Wrapper;

    public BaseDetailToolbar(IWindowContext window_context) : base()
    {
      _window_context = window_context;
    }

    IWindowContext IWindowContextReference.GetWindowContext() => _window_context;

    /// <summary>
    /// The hosting pages call SendPageChanged after swapping their current page. DetailPage also
    /// forwards history changes through SendHistoryChanged.
    /// </summary>
    public abstract void SendTitleChanged(string title);
    public abstract void SendPageChanged(BasePageControl old_page, BasePageControl new_page);
    public abstract void SendDeviceOrientationChanged(DeviceOrientation orientation);
    public abstract void SendHistoryChanged(ImmutableArray<BasePageControl> history);
  }
}
