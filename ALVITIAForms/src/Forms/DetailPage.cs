/*
 * Main detail page of a window, built around one DetailLayout. Its child order is toolbar, debug
 * search panel, debug text, progress overlay and debug overlay. New pages are inserted at the
 * front of that order, while tab panels and dialog containers are inserted just before the
 * progress overlay, so both overlays stay after them in child order. Barcode and Bluetooth events
 * go to the open dialogs, newest first, and then to the current page. The dialog list is kept in
 * an immutable array in step with the layout children.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Barcode;
using ALVITIA.Bluetooth;
using ALVITIA.Exceptions;
using ALVITIA.Extensions;
using ALVITIA.Logging;
using ALVITIA.Reflection;
using ALVITIA.Resources;
using ALVITIA.Utils;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  /// <summary>
  /// The page for all detail views (iOS, Windows, Desktop, ...).
  /// Is responsible for loading all different page- and toolbar views
  /// and for passing back button/key pressed events.
  /// </summary>
  public sealed class DetailPage : ContentPage, IWindowContextReference
  {
    private readonly IWindowContext _window_context;
    private readonly DetailLayout _layout;
    private readonly BaseDetailToolbar _toolbar;
    private readonly BaseDebugSearchPanel _debug_panel;
    private readonly DebugTextControl _debug_text;
    private readonly DebugOverlayControl _debug_overlay;
    private readonly WindowProgressOverlay _progress_overlay;
    /// <summary>
    /// Replaced only by SetPageAsync; stays null until the first non-null page arrives.
    /// </summary>
    private BasePageControl _page_current;
    /// <summary>
    /// Stays null until SetMenuAsync receives a non-null menu.
    /// </summary>
    private TabPanelControl _tab_panel;

    public Wrapper Wrapper
    {
      get
      {
        return _window_context.Wrapper;
      }
    }

    // ----------------------------------------------------------------------------
    private readonly SerializableState _serializable_state = new SerializableState();
    public DetailPage(IWindowContext window_context)
    {
      _window_context = window_context;
      _toolbar = this.Wrapper.Get<IToolbarService>().CreateDetailToolbar(window_context);
      _debug_panel = this.Wrapper.Get<IDebugSearchPanelService>().CreateDebugSearchPanel(window_context);
      // Both controls come from per-window caches, so every DetailPage created for the same window
      // shares the same instances.
      _debug_text = DebugTextControl.Get(window_context);
      _debug_overlay = DebugOverlayControl.Get(window_context);
      _debug_panel.UpdateVisibility();
      _progress_overlay = window_context.GetWindowProgressHandler().GetOverlay();
      _layout = new DetailLayout(window_context);

      // The order of these additions is the order that SetMenuAsync and AddDialog depend on when
      // they insert before the progress overlay.
      _layout.Children.Add(_toolbar);
      if (_debug_panel != null)
      {
        _layout.Children.Add(_debug_panel);
      }
      _layout.Children.Add(_debug_text);
      _layout.Children.Add(_progress_overlay);
      _layout.Children.Add(_debug_overlay);

      // On the desktop user interface, the layout is wrapped in a context menu container instead
      // of being the content directly.
      if (global::Platform.Is(UserInterface.Desktop))
      {
        this.Content = new DesktopContextMenuContainer(_layout);
      }
      else
      {
        this.Content = _layout;
      }
    }

    IWindowContext IWindowContextReference.GetWindowContext() => _window_context;

    // ----------------------------------------------------------------------------
    public BasePageControl GetCurrentPage()
    {
      return _page_current;
    }

    public void SendDeviceOrientationChanged(DeviceOrientation device_orientation)
    {
      _tab_panel?.SendDeviceOrientationChanged(device_orientation);
      _page_current?.SendDeviceOrientationChanged(device_orientation);
      // Each open dialog container whose dialog is not null also receives the orientation change.
      foreach (var o in _dialogs)
      {
        o.GetDialog()?.SendDeviceOrientationChanged(device_orientation);
      }
    }


    // ----------------------------------------------------------------------------
    internal BarcodeHandleResult RecursiveBarcodeEvent(
      string name,
      Func<IBarcodeEventHandler, BarcodeHandleResult> action)
    {
      var result = BarcodeHandleResult.Unhandled;

      // The reversed copy visits the most recently added dialog first, and the first Handled
      // result stops routing. For example, if dialog B was added after A and returns Unhandled
      // while A returns Handled, then A's result is returned and the page is never asked. If no
      // dialog handles the event, the page's result is returned, or the last dialog's result if
      // the page is not a handler.
      foreach (var c in _dialogs.ToArray().Reverse())
      {
        if (c.GetDialog() is IBarcodeEventHandlerBase control)
        {
          result = control.RecursiveBarcodeEvent(name, action);
          if (result == BarcodeHandleResult.Handled)
          {
            return result;
          }
        }
      }
      if (_page_current is IBarcodeEventHandlerBase current_page)
      {
        result = current_page.RecursiveBarcodeEvent(name, action);
      }
      return result;
    }

    internal void RecursiveBluetoothEvent(
      string name,
      Func<IBluetoothEventHandler, BluetoothHandleResult> action,
      bool silent)
    {
      // Bluetooth events use the same newest-first dialog order, and the page is reached only if
      // no dialog reports Handled.
      foreach (var c in _dialogs.ToArray().Reverse())
      {
        if (c.GetDialog() is IBluetoothEventHandlerBase control)
        {
          if (control.RecursiveBluetoothEvent(name, action, silent) == BluetoothHandleResult.Handled)
          {
            return;
          }
        }
      }

      if (_page_current is IBluetoothEventHandlerBase current_page)
      {
        current_page.RecursiveBluetoothEvent(name, action, silent);
      }
    }


    public async Task SetMenuAsync(MenuDefinition menu, bool force)
    {
      if (menu != null)
      {
        // A menu equal to the current panel's menu keeps the existing tab panel unless force is
        // set. A null menu leaves the current tab panel untouched.
        if (!force && _tab_panel != null && _tab_panel.GetMenu() == menu)
        {
          Log.Debug($"[{nameof(SetMenuAsync)}] tabs stay the same: {menu}");
        }
        else
        {
          var tab_panel_old = _tab_panel;
          Log.Debug($"[{nameof(SetMenuAsync)}] update tabs: {tab_panel_old?.GetMenu()} => {menu}");
          var tab_panel_new = await TabPanelControl.CreateAsync(_window_context, menu);

          // The new panel goes directly before the progress overlay, so both overlays stay after
          // it in child order.
          var index = Math.Min(_layout.Children.Count, _layout.Children.IndexOf(_progress_overlay));
          _layout.Children.Insert(index, tab_panel_new);
          // The new panel is inserted before the old one is removed.
          if (tab_panel_old != null)
          {
            _layout.Children.Remove(tab_panel_old);
          }
          _tab_panel = tab_panel_new;
        }
      }
    }

    public async Task SetPageAsync(BasePageControl new_page)
    {
      // A null page is ignored and the current page is kept.
      if (new_page == null)
      {
        return;
      }
      var page_old = _page_current;
      _page_current = new_page;
      new_page.VerticalOptions = LayoutOptions.FillAndExpand;
      new_page.TranslationX = 0;

      Log.RemoveLater("detail page: start insert page");
      // Inserting at index 0 puts the page before every other child in the layout.
      _layout.Children.Insert(0, new_page);
      Log.RemoveLater("detail page: done insert page");

      _debug_panel.UpdateVisibility();
      this.BackgroundColor = new_page.BackgroundColor;
      _layout.BackgroundColor = global::Platform.Is(OperatingSystem.MacOS) ? AppStyleBase.ToolbarBackgroundColor : new_page.BackgroundColor;
      // The old page is removed only after the new one is in place and the backgrounds are
      // updated.
      if (page_old != null)
      {
        Log.RemoveLater("detail page: start remove old page");
        _layout.Children.Remove(page_old);
        Log.RemoveLater("detail page: done remove old page");
      }

      // delegate the title to the toolbar
      await _window_context.SetMenuAsync(await new_page.GetMenuAsync(), false);
      _toolbar.SendPageChanged(page_old, new_page);

      // send the page changed event to the tab panel
      _tab_panel?.SendPageChanged(page_old, new_page);
    }

    public void SendHistoryChanged(ImmutableArray<BasePageControl> history)
    {
      _toolbar?.SendHistoryChanged(history);
    }

    // ----------------------------------------------------------------------------
    private ImmutableArray<DialogContainer> _dialogs = ImmutableArray<DialogContainer>.Empty;
    public ImmutableArray<DialogContainer> GetDialogs()
    {
      return _dialogs;
    }
    /// <summary>
    /// A null predicate yields false. Each dialog is passed to the predicate as returned by its
    /// container, which may be null.
    /// </summary>
    public bool HasDialog(Predicate<DialogControl> predicate)
    {
      if (predicate == null)
      {
        return false;
      }
      return _dialogs.Any(d => predicate(d?.GetDialog()));
    }
    /// <summary>
    /// Each dialog gets its own new container. It is appended to the end of _dialogs, which makes
    /// it first in event routing, and placed just before the progress overlay in the layout.
    /// </summary>
    public void AddDialog(DialogControl dialog)
    {
      if (dialog == null)
      {
        return;
      }
      var container = new DialogContainer(_window_context, dialog);

      _dialogs = _dialogs.Add(container);
      var index = Math.Min(_layout.Children.Count, _layout.Children.IndexOf(_progress_overlay));
      _layout.Children.Insert(index, container);
    }
    public void RemoveDialog(DialogControl dialog)
    {
      if (dialog == null)
      {
        return;
      }
      // The container is found by reference equality on its dialog. It is removed from both the
      // list and the layout, then disposed; an unknown dialog only logs an error.
      var container = _dialogs.FirstOrDefault(d => d.GetDialog() == dialog);
      if (container != null)
      {
        _dialogs = _dialogs.Remove(container);
        _layout.Children.Remove(container);
        container.Dispose();
      }
      else
      {
        Log.Error($"Dialog doesn't exist, so it can't be removed: {dialog}");
      }
    }

    #region Back button handling, Keyboard (Android or Desktop)
    /// <summary>
    /// Catch the back button press event (e.g. on Android)
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
      // Back presses are forwarded to the window context. Returning true tells Xamarin.Forms the
      // event was handled, so its default back navigation does not run.
      _window_context?.SendBackPressed();
      return true;
    }

    public bool CanNavigateBack()
    {
      // Without a current page, navigating back and opening the menu both report false.
      return _page_current?.CanNavigateBack() ?? false;
    }

    public bool CanOpenMenu()
    {
      return _page_current?.CanOpenMenu() ?? false;
    }
    #endregion
  }
}
