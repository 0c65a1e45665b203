/*
 * Hosts a master pane and two detail panes, and acts as the window context for the pages inside
 * them. The constructor picks the master behaviour by operating system and builds the panes. After
 * that, orientation, menu, dialog, history and device events are forwarded to those panes. A back
 * press goes through a fixed chain: a debounce check, the popover master, the topmost dialog, the
 * current page, and finally history navigation. Orientation locks are kept as a stack under a
 * lock, and its top entry is applied through the native context. For saving state, history and
 * current pages are tagged with their position and assembly-qualified type; restore rebuilds them
 * by reflection, using constructors that take the window context and optionally the saved state.
 */
using ALVITIA.HapticFeedback;
using ALVITIA.Logging;
using ALVITIA.Standard.Collections;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Forms {

    public class RootPageControl : MasterDetail2Page, IWindowContext, ALVITIA.Standard.IBaseWindowHandle, ISerializableControl {

        /// <summary>
        /// Counter shared by all instances. Each constructor run increments it, and the new value
        /// becomes that instance's id, so the first instance gets 1.
        /// </summary>
        private static long _id_max;
        private readonly long _id = _id_max += 1;
        private readonly IRootPageContext _root_context;
        private readonly IRootPageNativeContext _root_native_context;
        private readonly RootPageNavigation _navigation;
        private readonly MasterPage _page_master;
        private readonly DetailPage _page_detail;
        private readonly Detail2Page _page_detail2;
        private readonly Xamarin.Forms.MasterBehavior _masterbehavior;
        /// <summary>
        /// Holds the enum's default value until SetDeviceOrientation first changes it.
        /// IsMasterBehaviorPopover decides popover versus split from this field.
        /// </summary>
        private DeviceOrientation _device_orientation;
        /// <summary>
        /// Starts as the empty menu built in the constructor. Only SetMenuAsync replaces it, and
        /// only with a non-null menu.
        /// </summary>
        private MenuDefinition _menu_current;
        /// <summary>
        /// Returned as this control's own serializable state; page data is carried by the children
        /// instead.
        /// </summary>
        private readonly SerializableState _serializable_state = new SerializableState();
        /// <summary>
        /// Every read and write of the orientation lock list goes through this object.
        /// </summary>
        private readonly object _locked_screen_orientation_lock = new object();
        /// <summary>
        /// Stack of requested orientation locks. The last entry is the one applied, and the same
        /// orientation may appear more than once.
        /// </summary>
        private readonly List<DeviceOrientation> _locked_screen_orientation = new List<DeviceOrientation>();

        public Wrapper Wrapper { get { return _root_native_context.GetWrapper(); } }
        Wrapper ALVITIA.Standard.IBaseWindowHandle.Wrapper { get { return _root_native_context.GetWrapper(); } }

        /// <summary>
        /// Set by the first constructor run and not cleared in this class. SetPageAsync records
        /// telemetry only for this instance.
        /// </summary>
        public static RootPageControl FirstInstance;

        /// <summary>
        /// Navigation and the empty menu are created before the panes, so both are already set when
        /// each pane is built with this control as its context.
        /// </summary>
        public RootPageControl(IRootPageContext root_context, IRootPageNativeContext root_native_context) {
            _root_context = root_context;
            _root_native_context = root_native_context;
            _navigation = new RootPageNavigation(root_native_context.GetWrapper(), this);
            _menu_current = MenuDefinition.GetEmpty(this);
            // Both the bindable MasterBehavior property and the private copy are set, and
            // IsMasterBehaviorPopover reads the copy. iOS splits in landscape; every other
            // platform gets a popover.
            switch (global::Platform.OperatingSystem) {
                case global::OperatingSystem.Ios: {
                        this.MasterBehavior = global::Xamarin.Forms.MasterBehavior.SplitOnLandscape;
                        _masterbehavior = global::Xamarin.Forms.MasterBehavior.SplitOnLandscape;
                        break;
                    }
                case global::OperatingSystem.Android:
                case global::OperatingSystem.Uwp:
                case global::OperatingSystem.WindowsPhone: {
                        this.MasterBehavior = global::Xamarin.Forms.MasterBehavior.Popover;
                        _masterbehavior = global::Xamarin.Forms.MasterBehavior.Popover;
                        break;
                    }
                default: {
                        this.MasterBehavior = global::Xamarin.Forms.MasterBehavior.Popover;
                        _masterbehavior = global::Xamarin.Forms.MasterBehavior.Popover;
                        break;
                    }
            }
            // Timing marks are recorded between the pane constructions.
            StartupPerformance.Add(this.GetType().Name + ": RootPageControl: before new MasterPage");
            _page_master = root_context.CreateMasterPage(this);
            this.Master = _page_master;
            StartupPerformance.Add(this.GetType().Name + ": RootPageControl: before new DetailPage");
            _page_detail = new DetailPage(this);
            this.Detail = _page_detail;
            StartupPerformance.Add(this.GetType().Name + ": RootPageControl: before new Detail2Page");
            _page_detail2 = new Detail2Page(this);
            this.Detail2 = _page_detail2;
            // A finished left swipe is handled exactly like a hardware back press, including its
            // debounce.
            GoLeftFinishing += (sender, e) => {
                SendBackPressed();
            };
            if (FirstInstance == null) {
                FirstInstance = this;
            }
        }

        public long GetId() {
            return _id;
        }

        public Element GetRootElement() {
            return this;
        }

        public MasterPage GetMasterPage() {
            return _page_master;
        }

        public DetailPage GetDetailPage() {
            return _page_detail;
        }

        public Detail2Page GetDetail2Page() {
            return _page_detail2;
        }

        public DeviceOrientation GetDeviceOrientation() {
            return _device_orientation;
        }

        /// <summary>
        /// Only a real change is logged and forwarded, so repeated calls with the same value do
        /// nothing. With no delay, or one of at most 1 ms, all three panes are notified at once on
        /// the calling thread.
        /// </summary>
        public void SetDeviceOrientation(DeviceOrientation value, TimeSpan delay = default) {
            if (_device_orientation != value) {
                Log.Information($"device orientation changed: {value}");
                _device_orientation = value;
                if (delay == default(TimeSpan) || delay.TotalMilliseconds <= 1) {
                    _page_master.SendDeviceOrientationChanged(_device_orientation);
                    _page_detail.SendDeviceOrientationChanged(_device_orientation);
                    _page_detail2.SendDeviceOrientationChanged(_device_orientation);
                } else {
                    // Otherwise notification runs on a background task that waits 800 ms and then
                    // switches to the main thread. The field is read at that point, so the panes
                    // receive whatever orientation is current after the wait.
                    Tasks.Forget(Task.Run(async () => {
                        await Task.Delay(800);
                        Device.BeginInvokeOnMainThread(() => {
                            _page_master.SendDeviceOrientationChanged(_device_orientation);
                            _page_detail.SendDeviceOrientationChanged(_device_orientation);
                            _page_detail2.SendDeviceOrientationChanged(_device_orientation);
                        });
                    }));
                }
            }
        }

        /// <summary>
        /// Pushes a lock request onto the stack. Pushes and pulls are meant to be paired, because
        /// duplicates are kept.
        /// </summary>
        public void PushLockedScreenOrientation(DeviceOrientation value) {
            lock (_locked_screen_orientation_lock) {
                _locked_screen_orientation.Add(value);
            }
            _updateLockedScreenOrientation();
        }

        /// <summary>
        /// List.Remove drops only the first matching entry. Example: [Portrait, Landscape,
        /// Portrait] minus Portrait gives [Landscape, Portrait], which still locks Portrait.
        /// Pulling a value that was never pushed leaves the stack unchanged, but the native lock is
        /// reapplied either way.
        /// </summary>
        public void PullLockedScreenOrientation(DeviceOrientation value) {
            lock (_locked_screen_orientation_lock) {
                _locked_screen_orientation.Remove(value);
            }
            _updateLockedScreenOrientation();
        }

        /// <summary>
        /// Reads the top entry under the lock but calls the native context outside it. Example:
        /// [Portrait, Landscape] locks Landscape; after Landscape is pulled it locks Portrait; once
        /// the stack is empty the screen is unlocked.
        /// </summary>
        private void _updateLockedScreenOrientation() {
            DeviceOrientation? last_orientation = null;
            lock (_locked_screen_orientation_lock) {
                if (_locked_screen_orientation.Count > 0) {
                    last_orientation = _locked_screen_orientation.Last();
                }
            }
            if (last_orientation.HasValue) {
                _root_native_context.LockScreenOrientation(last_orientation.Value);
            } else {
                _root_native_context.UnlockScreenOrientation();
            }
        }

        /// <summary>
        /// Both worker-thread event entry points hand the event to the detail pane, which
        /// dispatches it to its handlers.
        /// </summary>
        public BarcodeHandleResult RecursiveBarcodeEventOnWorkerThread(string name, Func<IBarcodeEventHandler, BarcodeHandleResult> action) {
            return _page_detail.RecursiveBarcodeEvent(name, action);
        }

        public void RecursiveBluetoothEventOnWorkerThread(string name, Func<IBluetoothEventHandler, BluetoothHandleResult> action, bool silent) {
            _page_detail.RecursiveBluetoothEvent(name, action, silent);
        }

        /// <summary>
        /// Going left needs at least one page in navigation history and consent from the detail
        /// pane.
        /// </summary>
        public override bool CanGoLeft() {
            return
                _navigation.GetHistory().Length > 0
                && _page_detail.CanNavigateBack();
        }

        public bool CanOpenMenu() {
            return _page_detail.CanOpenMenu();
        }

        /// <summary>
        /// IsPresented changes only when the master is a popover in the current orientation,
        /// because a split master stays visible. The change is queued on the main thread, and an
        /// exception is logged, not thrown.
        /// </summary>
        public void CloseMenu() {
            if (IsMasterBehaviorPopover()) {
                Device.BeginInvokeOnMainThread(() => {
                    try {
                        this.IsPresented = false;
                    } catch (Exception e) {
                        Log.Warning(e);
                    }
                });
            }
        }

        /// <summary>
        /// Same popover rule as CloseMenu. Here a failure is logged as an error rather than a
        /// warning.
        /// </summary>
        public void OpenMenu() {
            if (IsMasterBehaviorPopover()) {
                Device.BeginInvokeOnMainThread(() => {
                    try {
                        this.IsPresented = true;
                    } catch (Exception e) {
                        Log.Error(e);
                    }
                });
            }
        }

        /// <summary>
        /// The second detail pane receives the newest history entry before the other panes are
        /// told; an empty history skips that step. Any exception is logged as fatal and swallowed.
        /// </summary>
        public void SendHistoryChanged(ImmutableArray<BasePageControl> history) {
            try {
                BasePageControl page = history.LastOrDefault();
                if (page != null) {
                    _page_detail2.SetPage(page);
                }
                _page_detail.SendHistoryChanged(history);
                _page_master.SendHistoryChanged(history);
            } catch (Exception e) {
                Log.Fatal(e);
            }
        }

        public async Task SetPageAsync(BasePageControl page) {
            if (this == FirstInstance) {
                // no need to wait, we can enqueue telemetry data at our convenience
                QueuedLogStorage.Enqueue(() => TranslationUsage.SetPageName(page?.PageType ?? default(PageType)));
            }
            // The detail pane is updated and awaited before the master pane.
            await _page_detail.SetPageAsync(page);
            await _page_master.SetPageAsync(page);
        }

        public bool HasDialog(Predicate<DialogControl> predicate) {
            return _page_detail.HasDialog(predicate);
        }

        public void AddDialog(DialogControl dialog) {
            _page_detail.AddDialog(dialog);
        }

        public void RemoveDialog(DialogControl dialog) {
            _page_detail.RemoveDialog(dialog);
        }

        /// <summary>
        /// Static, so the debounce window is shared by every instance. It starts at
        /// DateTime.MinValue, so the first press always passes.
        /// </summary>
        private static DateTime _previous_backbutton_press;

        /// <summary>
        /// Each stage returns as soon as it handles the press: the popover master, then the topmost
        /// dialog, then the current page, and only then history navigation.
        /// </summary>
        public void SendBackPressed() {
            Log.Information("handle back button press.");
            var time_now = DateTime.UtcNow;
            // Presses within 600 ms of the last accepted one (10 ms in test mode) are dropped
            // without moving the timestamp. Example with presses at 0, 400 and 700 ms: 400 is
            // dropped, and 700 is accepted because it is 700 ms after 0.
            if ((time_now - _previous_backbutton_press).TotalMilliseconds < (global::Platform.TestMode ? 10 : 600)) {
                Log.Information("handled by: too soon.");
                return;
            }
            _previous_backbutton_press = time_now;
            Log.Information("checked: not too soon.");
            // Progress starts before any handling and stops in the finally block, so every early
            // return still stops it.
            BasePageControl.StartNavigationProgress(this);
            try {
                if (IsMasterBehaviorPopover()) {
                    try {
                        Log.Information($"checking: is master page presented: {this.IsPresented}");
                        // A presented popover master takes the press by closing. A failure while
                        // reading or setting IsPresented is logged, and handling continues with
                        // the dialogs.
                        if (this.IsPresented) {
                            this.IsPresented = false;
                            Log.Information("handled by: closing master page");
                            return;
                        }
                    } catch (Exception e) {
                        Log.Warning(e);
                    }
                }
                // Dialogs are visited in reverse of the order GetDialogs returns them, and
                // containers without a dialog are skipped. The first real dialog always ends the
                // press: if it reports busy nothing else happens, otherwise it closes with a
                // vibration.
                foreach (var dialog_container in _page_detail.GetDialogs().Reverse()) {
                    var dialog = dialog_container.GetDialog();
                    if (dialog != null) {
                        if (dialog.HandleBackButtonPressed()) {
                            Log.Information($"handled by: dialog is busy: {dialog}");
                            return;
                        } else {
                            Log.Information($"handled by: dialog close: {dialog}");
                            this.Wrapper.Get<IHapticFeedbackService>().Vibrate();
                            dialog.CloseDialog();
                            return;
                        }
                    }
                }
                // A page that reports busy takes the press. A null page goes straight to history
                // navigation.
                var page = _page_detail.GetCurrentPage();
                if (page != null) {
                    if (page.HandleBackButtonPressed()) {
                        Log.Information($"handled by: page is busy: {page}");
                        return;
                    }
                }
                Log.Information($"handled by: navigate back, leaving {page}");
                this.Wrapper.Get<IHapticFeedbackService>().Vibrate();
                _navigation.NavigateBack();
            } finally {
                BasePageControl.StopNavigationProgress(this);
            }
        }

        /// <summary>
        /// A null menu is ignored and the current menu stays in place. The master pane is updated
        /// before the detail pane, and force is passed only to the detail pane.
        /// </summary>
        public async Task SetMenuAsync(MenuDefinition menu, bool force = false) {
            if (menu == null) {
                return;
            }
            _menu_current = menu;
            await _page_master.SetMenuAsync(menu);
            await _page_detail.SetMenuAsync(menu, force);
        }

        public MenuDefinition GetCurrentMenu() {
            return _menu_current;
        }

        /// <summary>
        /// Applies the current page's own menu with force set; nothing happens when there is no
        /// current page.
        /// </summary>
        public async Task ForceUpdateMenuAsync() {
            var page = _page_detail.GetCurrentPage();
            if (page != null) {
                var menu = await page.GetMenuAsync();
                await SetMenuAsync(menu, true);
            }
        }

        /// <summary>
        /// Example: with SplitOnLandscape (the iOS choice) the master is a popover in portrait and
        /// split in landscape. Split is never a popover, while Popover and any other value always
        /// are.
        /// </summary>
        public bool IsMasterBehaviorPopover() {
            switch (_masterbehavior) {
                case MasterBehavior.SplitOnLandscape: return _device_orientation == DeviceOrientation.Portrait;
                case MasterBehavior.SplitOnPortrait: return _device_orientation == DeviceOrientation.Landscape;
                case MasterBehavior.Split: return false;
                default: return true;
            }
        }

        /// <summary>
        /// ToImmutableArray copies the history, so later navigation does not change the returned
        /// array.
        /// </summary>
        public ImmutableArray<BasePageControl> GetHistory() {
            return _navigation.GetHistory().ToImmutableArray();
        }

        public BasePageControl GetCurrentPage() {
            return _page_detail.GetCurrentPage();
        }

        public void SendTitleChanged(string title) {
        }

        /// <summary>
        /// The factory runs immediately, and its result is added like any other dialog.
        /// </summary>
        public void OpenDialog(Func<DialogControl> dialog_func) {
            var dialog = dialog_func();
            _page_detail.AddDialog(dialog);
        }

        public void OpenDialog(DialogControl dialog) {
            _page_detail.AddDialog(dialog);
        }

        public void CloseDialog(DialogControl dialog) {
            _page_detail.RemoveDialog(dialog);
        }

        /// <summary>
        /// The explicit IWindowContext members forward to the public methods, the panes, or the
        /// root context. Calls to the root context pass this control along.
        /// </summary>
        DeviceOrientation IWindowContext.GetDeviceOrientation() {
            return _device_orientation;
        }

        bool IWindowContext.IsMasterBehaviorPopover() {
            return this.IsMasterBehaviorPopover();
        }

        ImmutableArray<BasePageControl> IWindowContext.GetHistory() {
            return GetHistory();
        }

        void IWindowContext.SendBackPressed() {
            SendBackPressed();
        }

        ImmutableArray<View> IWindowContext.GetAdditionalIcons(string suffix) {
            return _root_context.GetAdditionalIcons(this, suffix);
        }

        /// <summary>
        /// Tapping the menu icon goes through OpenMenu, so it only has an effect in popover mode.
        /// </summary>
        void IWindowContext.SendMenuIconTapped() {
            OpenMenu();
        }

        bool IWindowContext.ShouldEverShowMenuIcon() {
            return _root_context.ShouldEverShowMenuIcon(this);
        }

        bool IWindowContext.ShouldEverShowAdditionalIcon(View a) {
            return _root_context.ShouldEverShowAdditionalIcon(this, a);
        }

        /// <summary>
        /// Page bounds come from the detail pane, while window bounds come from the native context.
        /// </summary>
        Rectangle IWindowContext.GetPageBounds() {
            return _page_detail.Bounds;
        }

        Rectangle IWindowContext.GetWindowBounds() {
            return _root_native_context.GetWindowBounds();
        }

        BasePageControl IWindowContext.GetCurrentPage() {
            return GetCurrentPage();
        }

        void IWindowContext.SendTitleChanged(string title) {
            SendTitleChanged(title);
        }

        IRootPageNavigation IWindowContext.GetNavigation() {
            return _navigation;
        }

        DataTemplateSelector IWindowContext.GetTemplateSelector() {
            return _root_context.GetTemplateSelector(this);
        }

        /// <summary>
        /// A constant name, so a subclass still reports this same name.
        /// </summary>
        string ISerializableControl.GetSerializableName() {
            return "RootPageControl";
        }

        /// <summary>
        /// Yields history pages in order, tagged HISTORY with their index, and then the current
        /// page, tagged CURRENT. Tags are written onto each page's own state before it is yielded,
        /// and RestoreSerializedStateAsync reads them back. A page that throws
        /// SerializationNotPossibleException or returns null state is skipped, which leaves a gap
        /// in the indices, for example only 0 and 2.
        /// </summary>
        IEnumerable<object> ISerializableControl.GetSerializableChildren() {
            foreach (var t in _navigation.GetHistory().Select((o, i) => (index: i, page: o))) {
                var i = t.index;
                var page = t.page;
                SerializableState page_state;
                try {
                    page_state = page.GetSerializableState();
                } catch (SerializationNotPossibleException) {
                    page_state = null;
                }
                if (page_state != null) {
                    page_state.SetValue("RootPageControl_child_position_type", "HISTORY");
                    page_state.SetValue("RootPageControl_child_position_index", i.ToString());
                    // The assembly-qualified name lets the restore find the type again with
                    // Type.GetType.
                    page_state.SetValue("RootPageControl_child_fulltype", page.GetType().AssemblyQualifiedName);
                    yield return page;
                }
            }
            // GetSerializableState is called on the current page only when there is one.
            var current = _page_detail.GetCurrentPage();
            SerializableState current_state;
            try {
                current_state = current?.GetSerializableState();
            } catch (SerializationNotPossibleException) {
                current_state = null;
            }
            if (current_state != null) {
                current.GetSerializableState().SetValue("RootPageControl_child_position_type", "CURRENT");
                current.GetSerializableState().SetValue("RootPageControl_child_position_index", 0);
                current.GetSerializableState().SetValue("RootPageControl_child_fulltype", current.GetType().AssemblyQualifiedName);
                yield return current;
            }
        }

        SerializableState ISerializableControl.GetSerializableState() {
            return _serializable_state;
        }

        /// <summary>
        /// Clears history, rebuilds the history pages in index order, and then navigates to the
        /// saved current page. If that changed the current page, the page that was current before
        /// the restore is deleted from history by reference.
        /// </summary>
        async Task ISerializableControl.RestoreSerializedStateAsync(SerializedState state) {
            await _navigation.ClearHistoryAsync();
            var regular_child_states =
                state.Children
                    .Where(s => s.GetValue("RootPageControl_child_position_type") == "HISTORY")
                    .Select(s => (position_index: s.GetValue("RootPageControl_child_position_index"), state: s))
                    .OrderBy(s => (int)s.position_index)
                    .Select(s => s.state);
            // Only the first CURRENT entry is used.
            var child_state_current =
                state.Children
                    .Where(s => s.GetValue("RootPageControl_child_position_type") == "CURRENT")
                    .FirstOrDefault();
            // Each page is awaited before the next one, so history order follows the sorted
            // indices.
            foreach (var child_state in regular_child_states) {
                await _restoreHistoryChildStateAsync(child_state);
            }
            var current_page_before_restore = _page_detail.GetCurrentPage();
            if (child_state_current != null) {
                await _restoreCurrentChildStateAsync(child_state_current);
            }
            var current_page_after_restore = _page_detail.GetCurrentPage();
            if (current_page_before_restore != current_page_after_restore) {
                await _navigation.DeleteFromHistoryAsync(p => p == current_page_before_restore);
            }
        }

        /// <summary>
        /// A page that fails to build is skipped, and a failure to add it is logged and swallowed,
        /// so one bad entry does not stop the rest of the restore.
        /// </summary>
        private async Task _restoreHistoryChildStateAsync(SerializedState child_state) {
            const string tag = "Serialized State: Restore of history page";
            var child_page = await _constructChildPageAsync(tag, child_state);
            try {
                if (child_page != null) {
                    Log.Information(tag + ": trying to add the page to history.");
                    await _navigation.AddToHistoryAsync(child_page);
                    Log.Information(tag + ": succeeded with adding the page to history.");
                }
            } catch (Exception e) {
                Log.Fatal($"{tag}: failed to add the page to history: {e}");
            }
        }

        /// <summary>
        /// Uses default navigation flags. A construction or navigation failure leaves the current
        /// page unchanged, so no history deletion follows in the caller.
        /// </summary>
        private async Task _restoreCurrentChildStateAsync(SerializedState child_state) {
            const string tag = "Serialized State: Restore of current page";
            var child_page = await _constructChildPageAsync(tag, child_state);
            try {
                if (child_page != null) {
                    Log.Information(tag + ": trying to navigate to the page.");
                    await _navigation.NavigateToAsync(child_page, default(NavigationFlags));
                    Log.Information(tag + ": succeeded with navigating to the page.");
                }
            } catch (Exception e) {
                Log.Fatal($"{tag}: failed to navigate to the page: {e}");
            }
        }

        /// <summary>
        /// Resolves the saved type name case-insensitively without throwing. It prefers a public
        /// (IWindowContext, SerializedState) constructor and falls back to (IWindowContext).
        /// Returns null when the name is null or empty, the type is not found, no matching
        /// constructor exists, construction throws, or the instance is not a BasePageControl.
        /// </summary>
        private async Task<BasePageControl> _constructChildPageAsync(string tag, SerializedState child_state) {
            var page_assembly_qualified_name = (string)child_state.GetValue("RootPageControl_child_fulltype");
            if (!string.IsNullOrEmpty(page_assembly_qualified_name)) {
                Log.Information(tag + ": try going to " + page_assembly_qualified_name);
                var page_type = Type.GetType(page_assembly_qualified_name, false, true);
                if (page_type != null) {
                    Log.Information(tag + ": succeeded with getting the type object.");
                    // Parameter types must match exactly, so a constructor declared with a base
                    // type or subtype of IWindowContext or SerializedState is not chosen.
                    var constructor_with_state = page_type.GetConstructors().FirstOrDefault(c => {
                        var p = c.GetParameters();
                        return p != null && p.Length == 2 && (p[0].ParameterType == typeof(IWindowContext) && p[1].ParameterType == typeof(SerializedState));
                    });
                    Func<BasePageControl> constructor_func;
                    if (constructor_with_state != null) {
                        // The "as" cast turns an instance that is not a BasePageControl into null;
                        // that is reported below as a failed construction.
                        constructor_func = () => constructor_with_state.Invoke(new object[] { this, child_state }) as BasePageControl;
                    } else {
                        var constructor_without_state = page_type.GetConstructors().FirstOrDefault(c => {
                            var p = c.GetParameters();
                            return p != null && p.Length == 1 && p[0].ParameterType == typeof(IWindowContext);
                        });
                        if (constructor_without_state != null) {
                            constructor_func = () => constructor_without_state.Invoke(new object[] { this }) as BasePageControl;
                        } else {
                            constructor_func = null;
                        }
                    }
                    // Lists every public constructor with its parameter types and names, to help
                    // diagnose a missing factory.
                    Log.Information(tag + ": constructors: \n" + page_type.GetConstructors().Select(c => "(" + c.GetParameters().Select(p => p.ParameterType.Name + " " + p.Name).Join(", ") + ")").Join(" \n"));
                    if (constructor_func != null) {
                        Log.Information(tag + ": succeeded with building the factory func.");
                        BasePageControl child_page = null;
                        try {
                            child_page = constructor_func();
                            if (child_page != null) {
                                Log.Information(tag + ": succeeded with constructing the page.");
                            } else {
                                Log.Fatal(tag + ": failed to construct the page.");
                            }
                        } catch (Exception e) {
                            Log.Fatal($"{tag}: failed to construct the page: {e}");
                        }
                        return child_page;
                    } else {
                        Log.Fatal(tag + ": failed to build the factory func.");
                    }
                } else {
                    Log.Fatal(tag + ": failed to get the type object: page_assembly_qualified_name = " + page_assembly_qualified_name);
                }
            }
            // Reached only on the failure paths where no page was built; the yield keeps those
            // paths asynchronous before returning null.
            await Task.Yield();
            return null;
        }
    }
}
