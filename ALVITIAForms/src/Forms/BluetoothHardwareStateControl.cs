/*
 * A fixed-height frame that shows a text summary of Bluetooth state. It registers with
 * BluetoothService as a global state handler while it has a parent and unregisters when detached.
 * Every state callback except handler removal rebuilds the text on the main thread. The text lists
 * the hardware state, the devices currently connecting and whether discovery is running. It adds
 * connected and bonded counts only when at most one of those lines is non-blank.
 */
using System.Collections.Immutable;
using System.Linq;
using Xamarin.Forms;
using System.Collections.Generic;

namespace ALVITIA.Forms
{
    public sealed class BluetoothHardwareStateControl
    : FrameControl
    , IBluetoothGlobalStateHandler
    {
        private readonly DelegateLayout _layout;
        private readonly TextControl _state_text;

        public BluetoothHardwareStateControl(IWindowContext window_context)
        : base(window_context)
        {
            BorderColorType = FrameBorderColorType.Dark;
            HeightRequest = 72;
            Padding = new Thickness(0, 0, 0, 0);

            // These starting colors are replaced on the first _update by the page background
            // color.
            BorderColor = Color.FromHex("#969696");
            BackgroundColor = Color.FromHex("#ffdede");
            HasShadow = false;

            _state_text = new TextControl(window_context)
            {
                FontAttributes = FontAttributes.None,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap
            };

            // DelegateLayout passes its layout pass to InternalLayoutChildren; InputTransparent
            // lets touches pass through the text.
            _layout = new DelegateLayout(window_context, InternalLayoutChildren)
            {
                InputTransparent = true
            };
            _layout.Children.Add(_state_text);

            Content = _layout;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Attaching registers the control for state callbacks, and detaching unregisters it,
            // so a removed control stops receiving updates.
            if (Parent != null)
            {
                _wrapper.Get<BluetoothService>().AddStateHandler(this);
            }
            else
            {
                _wrapper.Get<BluetoothService>().RemoveStateHandler(this);
            }
        }

        void IBluetoothGlobalStateHandler.HandleBluetoothHardwareStateChanged()
        {
            _update();
        }

        void IBluetoothGlobalStateHandler.HandleBluetoothDiscoveryStateChanged()
        {
            _update();
        }

        void IBluetoothGlobalStateHandler.HandleBluetoothDeviceStateChanged()
        {
            _update();
        }

        void IBluetoothGlobalStateHandler.HandleHandlerAdded()
        {
            _update();
        }

        /// <summary>
        /// Handler removal is the only callback that does not refresh the text.
        /// </summary>
        void IBluetoothGlobalStateHandler.HandleHandlerRemoved()
        {
        }

        /// <summary>
        /// Every refresh is queued to the main thread and reads a fresh snapshot of known devices,
        /// hardware state and discovery state.
        /// </summary>
        private void _update()
        {
            MainThread.Of(_wrapper).BeginInvokeOnMainThread(delegate
            {
                var devs = _wrapper.GetKnownDevices().ToImmutableArray();
                var hw_state = _wrapper.Get<BluetoothService>().GetHardwareState();
                var discovery_state = _wrapper.Get<BluetoothService>().GetDiscoveryState();
                var lines = new List<string>();
                // The translation key ends with the hardware state's enum name in lower case.
                lines.Add(("#bluetooth state label hardware state " + hw_state.ToString().ToLower()).Translate());
                // Produces an empty line when no device is connecting; generic definitions show
                // the device's own name, others the definition's Title.
                lines.Add(devs.Where(d => d.LogicalConnectionState == BluetoothLogicalConnectionState.Connecting)
                    .Select(d => "#bluetooth device is connecting".Translate() + ": " + (d.Definition.IsGeneric ? d.Name : d.Definition.Title))
                    .Join(", "));
                lines.Add((discovery_state == BluetoothDiscoveryState.Running ? "#bluetooth state label discovery state running".Translate() : ""));
                // Counts are added only when at most one line is non-blank. For example, a
                // hardware line plus one connecting line gives 2, so the counts are left out.
                if (lines.Where(s => !string.IsNullOrWhiteSpace(s)).Count() <= 1)
                {
                    lines.Add("#bluetooth state label count connected".Translate() + ": " + devs.Where(d => d.LogicalConnectionState == BluetoothLogicalConnectionState.Connected).Count().ToString() + " " + "#bluetooth devices short".Translate());
                    lines.Add("#bluetooth state label count bonded".Translate() + ": " + devs.Where(d => d.BondState == BluetoothBondState.Bonded).Count().ToString() + " " + "#bluetooth devices short".Translate());
                }

                var background_color2 = AppStyleBase.PageBackgroundColor;
                var border_color2 = AppStyleBase.PageBackgroundColor;
                // Each property is written only when it differs, so a refresh with unchanged state
                // assigns nothing.
                if (BackgroundColor != background_color2)
                {
                    BackgroundColor = background_color2;
                }
                if (BorderColor != border_color2)
                {
                    BorderColor = border_color2;
                }

                var font_size = AppStyleBase.DefaultFontSize;
                var color = Color.FromHex("#000000");
                if (_state_text.FontSize != font_size)
                {
                    _state_text.FontSize = font_size;
                }
                if (_state_text.TextColorNormal != color)
                {
                    _state_text.TextColorNormal = color;
                }
                // Blank lines are dropped before joining, so the text has no empty rows.
                var state_text = lines.Where(s => !string.IsNullOrWhiteSpace(s)).Join("\n");
                if (_state_text.Text != state_text)
                {
                    _state_text.Text = state_text;
                }
            });
        }

        /// <summary>
        /// Called by DelegateLayout with the layout's area; the text fills all of it.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal void InternalLayoutChildren(double x, double y, double width, double height)
        {
            _state_text.Layout(new Rectangle(x, y, width, height));
        }

        /// <summary>
        /// Always asks for width 1000 and the fixed HeightRequest, ignoring both constraints.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(1000, HeightRequest));
        }
    }
}
