/*
 * Draws a single-line search box from a bordered background, a text entry and a row of square
 * icons, and forwards its events to settable commands. Completing the entry, tapping the search
 * icon and IEntryController.SendCompleted all raise SearchButtonPressedCommand. The clear icon
 * empties the text first and then raises ClearButtonPressedCommand. While the control has a parent
 * it listens to the Bluetooth service. The Bluetooth icon's visibility is set under separate scope
 * keys for the user's role, the HasBluetoothIcon switch and whether a supported device is ready.
 * LayoutChildren places children by hand, and measuring always reports a fixed 200 by 30.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class SearchBarControl : Layout<View>, ISimplifiedMeasureControl, IEntryController, IPermissionsDisable, IBluetoothGlobalStateHandler, ISerializableControl
    {
        /// <summary>
        /// GetSerializableState returns this field as-is, so every caller gets this same instance.
        /// </summary>
        protected readonly SerializableState _serializable_state = new SerializableState();

        public BoxView OuterBox { get; } = new BoxView();
        public BoxView InnerBox { get; } = new BoxView() { Color = Color.White };
        public TextEditControl Entry { get; private set; }
        public IconButton IconSearch { get; private set; }
        public IconButton IconClear { get; private set; }
        public AnimatedImageControl IconBluetooth { get; private set; }
        /// <summary>
        /// These are the views added through AddAdditionalView, in the order they were added.
        /// LayoutChildren places them at the right-hand end, with the first added at the far right.
        /// </summary>
        public IReadOnlyList<View> AdditionalViews => _additionalViews;
        public ICommand? TextChangedCommand { get; set; }
        public ICommand? SearchButtonPressedCommand { get; set; }
        public ICommand? ClearButtonPressedCommand { get; set; }

        private System.Collections.Immutable.ImmutableArray<View> _additionalViews = System.Collections.Immutable.ImmutableArray<View>.Empty;
        private readonly IWindowContext _window_context;
        private readonly Wrapper _wrapper;

        private bool _hasBluetoothIcon = true;

        public SearchBarControl(IWindowContext window_context)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;

            // OuterBox fills the whole control and InnerBox is inset by one unit on each side.
            // This leaves a one-unit frame in OuterBox's color visible as the border.
            Children.Add(OuterBox);
            Children.Add(InnerBox);

            Entry = new TextEditControl(window_context)
            {
                Transparency = Forms.Properties.ControlTransparency.TextBox,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                StyleId = "search-bar-entry",
                BackgroundColorNormal = Color.White,
            };
            IconSearch = new IconButton(window_context, true)
            {
                SizeRequest = 30,
                FontSize = 24,
                FontIcon = AssetsSyvonex.FONT_ICON_SEARCH_BLACK,
                BackgroundColorNormal = Color.White,
                HorizontalOptions = LayoutOptions.Start,
                Opacity = 0.7,
                StyleId = "search-bar-submit-button",
            };
            IconClear = new IconButton(window_context, true)
            {
                SizeRequest = 30,
                FontSize = 24,
                FontIcon = AssetsSyvonex.FONT_ICON_CLEAR_BLACK,
                BackgroundColorNormal = Color.White,
                HorizontalOptions = LayoutOptions.End,
                Opacity = 0.7,
                StyleId = "search-bar-clear-button",
            };
            IconBluetooth = new AnimatedImageControl(window_context)
            {
                WidthRequest = 30,
                HeightRequest = 30,
                Resource = AssetsForms.IMAGE_BLUETOOTH2_GIF_BLACK,
                HorizontalOptions = LayoutOptions.End,
                Opacity = 0.7,
                StyleId = "search-bar-bluetooth-button",
            };

            Entry.TextChangedCommand = new Command<TextChangedEventArgs>((TextChangedEventArgs e) =>
            {
                TextChangedCommand?.Execute(e);
            });
            Entry.CompletedCommand = new Command((e) =>
            {
                SearchButtonPressedCommand?.Execute(e);
            });
            // The text is cleared before the command runs, so its handler already sees an empty
            // search.
            IconClear.ClickedCommand = new Command((e) =>
            {
                Entry.Text = "";
                ClearButtonPressedCommand?.Execute(e);
            });
            IconSearch.ClickedCommand = new Command((e) =>
            {
                SearchButtonPressedCommand?.Execute(e);
            });

            Entry.Focused += Entry_Focused;
            Entry.Unfocused += Entry_Unfocused;

            Children.Add(IconSearch);
            Children.Add(IconClear);
            Children.Add(IconBluetooth);
            Children.Add(Entry);

            // Sets the unfocused border color, since no focus event has happened yet.
            UpdateBorder(false);

            // The role is checked once, at construction. A later change of the current user does
            // not update this scope.
            IconBluetooth.SetIsVisibleScoped("bluetooth-appuser",
                _wrapper.AuthenticationDetails.CurrentUser.HasRole("bluetooth-appuser") ? NullableBool.True : NullableBool.False);

            _updateButtons();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Start or stop listening for global updates depending on the parent being set or not.
            if (Parent != null)
                _wrapper.Get<BluetoothService>().AddStateHandler(this);
            else
                _wrapper.Get<BluetoothService>().RemoveStateHandler(this);
        }

        private void _updateButtons()
        {
            // Uses its own scope key, separate from the role and device-ready keys.
            IconBluetooth.SetIsVisibleScoped(nameof(_hasBluetoothIcon), _hasBluetoothIcon ? NullableBool.True : NullableBool.False);
        }

        public void AddAdditionalView(View view)
        {
            // ImmutableArray.Add returns a new array, so the field is reassigned. The view also
            // joins Children so that it is rendered and laid out.
            _additionalViews = _additionalViews.Add(view);
            Children.Add(view);
        }

        public string Placeholder
        {
            get => Entry.Placeholder;
            set => Entry.Placeholder = value;
        }

        public string Text
        {
            get => Entry.Text;
            set => Entry.Text = value;
        }

        public bool HasBluetoothIcon
        {
            get => _hasBluetoothIcon;
            set
            {
                _hasBluetoothIcon = value;
                _updateButtons();
            }
        }

        public void SetTextFromXaml(string value) => Text = value;
        public void SetPlaceholderFromXaml(string value) => Placeholder = value;

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Icons are square and one unit inside the top and bottom border, whatever their own
            // size requests. For example, height 30 gives 28 by 28.
            var iw = height - 2;
            var ih = height - 2;

            if (OuterBox.IsVisible)
            {
                var rect1 = new Rectangle(0, 0, width, height);
                OuterBox.Layout(rect1);
            }

            if (InnerBox.IsVisible)
            {
                var rect2 = new Rectangle(1, 1, width - 2, height - 2);
                InnerBox.Layout(rect2);
            }

            // x1 is the width used from the left edge and x2 the width used from the right, both
            // starting after the one-unit border. The 5-unit gap is added only once something
            // already sits on that side, because the starting value 1 is not above 5.
            double x1 = 1;
            double x2 = 1;

            if (IconSearch.IsVisible)
            {
                if (x1 > 5) x1 += 5;
                var rect3 = new Rectangle(x1, 1, iw, ih);
                IconSearch.Layout(rect3);
                x1 += iw;
            }

            // With height 30, the first additional view sits at width - 29. The second sits at
            // width - 62, after a 5-unit gap.
            foreach (var (i, o) in _additionalViews.Select((o, i) => (i, o)))
            {
                if (x2 > 5) x2 += 5;
                var rectv = new Rectangle(width - x2 - iw, 1, iw, ih);
                o.Layout(rectv);
                x2 += iw;
            }

            if (IconClear.IsVisible)
            {
                if (x2 > 5) x2 += 5;
                var rect3 = new Rectangle((width - x2 - iw), 1, iw, ih);
                IconClear.Layout(rect3);
                x2 += iw;
            }

            if (IconBluetooth.IsVisible)
            {
                if (x2 > 5) x2 += 5;
                var rect4 = new Rectangle((width - x2 - iw), 1, iw, ih);
                IconBluetooth.Layout(rect4);
                x2 += iw;
            }

            // The entry takes whatever is left between the two sides. For example, take width 200
            // and height 30, with the search, clear and Bluetooth icons visible and no additional
            // views. Search sits at 1, giving x1 = 29. Clear sits at 171, giving x2 = 29, and
            // Bluetooth sits at 138, giving x2 = 62. The entry then spans 29 to 138, a width of
            // 109.
            if (Entry.IsVisible)
            {
                var rect5 = new Rectangle(x1, 1, (width - x1 - x2), ih);
                Entry.Layout(rect5);
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Ignores both constraints and always requests the fixed simplified size.
            return new SizeRequest(new Size(SimplifiedMeasureWidth, SimplifiedMeasureHeight));
        }

        public double SimplifiedMeasureWidth => 200d;
        public double SimplifiedMeasureHeight => 30d;

        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            UpdateBorder(true);
        }

        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            UpdateBorder(false);
        }

        private void UpdateBorder(bool is_focused)
        {
            // Focus switches only OuterBox between two fixed colors, so the border changes while
            // InnerBox keeps the white interior.
            OuterBox.Color = is_focused ? Color.FromHex("#609df0") : Color.FromHex("#6f6f6f");
        }

        void IEntryController.SendCompleted() => SearchButtonPressedCommand?.Execute(EventArgs.Empty);

        void IBluetoothGlobalStateHandler.HandleBluetoothHardwareStateChanged()
        {
            _updateBluetoothDeviceReady();
        }

        void IBluetoothGlobalStateHandler.HandleBluetoothDiscoveryStateChanged()
        {
        }

        void IBluetoothGlobalStateHandler.HandleBluetoothDeviceStateChanged()
        {
            _updateBluetoothDeviceReady();
        }

        /// <summary>
        /// Refreshes the device-ready state when a handler is added, as it does for hardware and
        /// device changes. Discovery changes and handler removal leave it unchanged.
        /// </summary>
        void IBluetoothGlobalStateHandler.HandleHandlerAdded()
        {
            _updateBluetoothDeviceReady();
        }

        void IBluetoothGlobalStateHandler.HandleHandlerRemoved()
        {
        }

        /// <summary>
        /// This stays null until the first check. That first result always differs from null, so
        /// the first call always sets the visibility scope.
        /// </summary>
        private bool? _is_any_supported_device_ready;

        private void _updateBluetoothDeviceReady()
        {
            var is_any_supported_device_ready = _wrapper.Get<BluetoothService>().IsAnySupportedDeviceReady();
            if (_is_any_supported_device_ready != is_any_supported_device_ready)
            {
                _is_any_supported_device_ready = is_any_supported_device_ready;

                // Only a change is posted to the main thread. The lambda captures the local value
                // rather than the field, so a later change cannot alter what this posted update
                // shows.
                MainThread.Of(_wrapper).BeginInvokeOnMainThread(() =>
                {
                    IconBluetooth.SetIsVisibleScoped("IsAnySupportedDeviceReady",
                        is_any_supported_device_ready ? NullableBool.True : NullableBool.False);
                });
            }
        }

        public string? GetSerializableName()
        {
            return default;
        }

        /// <summary>
        /// Entry is the only child exposed for serialization. The boxes and icons are not.
        /// </summary>
        public IEnumerable<object> GetSerializableChildren()
        {
            yield return Entry;
        }

        public SerializableState GetSerializableState()
        {
            return _serializable_state;
        }

        public Task RestoreSerializedStateAsync(SerializedState state)
        {
            // Completes at once without reading the given state.
            return Task.CompletedTask;
        }
    }
}
