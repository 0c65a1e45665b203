/*
 * A serial-number input row that combines a SelectBox with optional barcode, NFC and copy buttons
 * and a Bluetooth indicator, all sized from the control's own height. A value can arrive in
 * several ways: picked in the box, typed in a dialog, scanned as a barcode, or read from NFC. Each
 * of these ends up setting the Text property or going through the box's selection commands, which
 * forward the change and then run validation. While the control has a parent it is registered with
 * the BluetoothService. Bluetooth readiness, the enabled state, the user's role and the
 * HasBluetoothIcon flag each set the indicator's visibility under their own scope name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using Xamarin.Forms;

using ALVITIA;
using ALVITIA.Images;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;


namespace ALVITIA.Framework
{
    public sealed class SerialTextEditControl : Layout<View>, IBluetoothGlobalStateHandler
    {
        #region ..IBluetoothGlobalStateHandler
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
        void IBluetoothGlobalStateHandler.HandleHandlerAdded()
        {
            _updateBluetoothDeviceReady();
        }
        void IBluetoothGlobalStateHandler.HandleHandlerRemoved()
        {
            
        }

        /// <summary>
        /// Asks the service whether any supported device is ready and pushes the answer to the
        /// indicator only when it differs from the cached value. The visibility update is posted to
        /// the main thread because the Bluetooth callbacks that call this may arrive on other
        /// threads.
        /// </summary>
        private void _updateBluetoothDeviceReady()
        {
            var any = _wrapper.Get<BluetoothService>().IsAnySupportedDeviceReady();

            // The cache starts as null, so the first call always differs and sets the initial
            // visibility, whether the answer is true or false.
            if (_is_any_supported_device_ready != any)
            {
                _is_any_supported_device_ready = any;
                MainThread.Of(_wrapper).BeginInvokeOnMainThread(() => {
                    IconBluetooth.SetIsVisibleScoped("IsAnySupportedDeviceReady", any ? NullableBool.True : NullableBool.False);
                });
            }
        }
        #endregion

        #region ..constructors
        public SerialTextEditControl(IWindowContext window_context)
        {
            _window_context = window_context;

            // Both the selected and nothing-selected commands go to _handleValueSelected, so
            // clearing the box is validated and reported just like choosing a value.
            Entry = new SelectBox(window_context)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextFormat = TextFormat.Upper,
                OptionSelectedCommand = new Command<OptionSelectedEventArgs>(_handleValueSelected),
                NothingSelectedCommand = new Command<OptionSelectedEventArgs>(_handleValueSelected),
                SelectedOption = Option.From(OptionKey.Empty, string.Empty),
                CustomCommand = new Command(() => {
                    MainThread.Of(_wrapper).BeginInvokeOnMainThread(async () => {
                        await window_context.GetNavigation().OpenDialogAsync(() => {
                            return new SerialTextEditDialog(
                            window_context,
                            this,
                            "#serial number",
                            "",
                            (string)Entry.SelectedOptionKey,
                            "",
                            "#ok",
                            "#cancel");
                        });
                    });
                })
            };

            IconNfc = new IconButton(window_context, true)
            {
                SizeRequest = 32,
                FontIcon = AssetsSyvonex.FONT_ICON_NFC_BLACK,
                ClickedCommand = new Command(() => _handleIconNfc()),
                BackgroundColorNormal = AppStyle.PageBackgroundColor
            };

            IconBarcode = new IconButton(window_context, true)
            {
                SizeRequest = 32,
                Rotation = 90,
                FontIcon = AssetsSyvonex.FONT_ICON_FORMAT_ALIGN_LEFT_BLACK,
                ClickedCommand = new Command(() => _handleIconBarcode()),
                BackgroundColorNormal = AppStyle.PageBackgroundColor
            };

            IconCopy = new IconButton(window_context, true)
            {
                SizeRequest = 32,
                FontIcon = AssetsSyvonex.FONT_ICON_CONTENT_COPY_BLACK,
                ClickedCommand = new Command(() => _handleIconCopy()),
                BackgroundColorNormal = AppStyle.PageBackgroundColor
            };
            
            IconBluetooth = new AnimatedImageControl(window_context)
            {
                WidthRequest = 32,
                HeightRequest = 32,
                Resource = AssetsForms.IMAGE_BLUETOOTH2_GIF_BLACK,
                Opacity = 0.7
            };

            // Only the entry follows this control's enabled state; the icons follow its height
            // only.
            Entry.AddMasterSlaveBinding(this, MasterSlaveRelationshipType.MasterSlaveHeightAndEnabled);
            IconNfc.AddMasterSlaveBinding(this, MasterSlaveRelationshipType.MasterSlaveHeight);
            IconBarcode.AddMasterSlaveBinding(this, MasterSlaveRelationshipType.MasterSlaveHeight);
            IconBluetooth.AddMasterSlaveBinding(this, MasterSlaveRelationshipType.MasterSlaveHeight);

            Children.Add(IconBarcode);
            Children.Add(IconNfc);
            Children.Add(IconCopy);
            Children.Add(Entry);
            Children.Add(IconBluetooth);

            // Setting the height normally triggers _handleHeightRequestChanged through
            // OnPropertyChanged. The explicit call below still applies the sizes if the assignment
            // raised no change notification because the value was unchanged.
            HeightRequest = AppStyle.BaseElementHeight;

            _handleHeightRequestChanged();
            _updateButtons();
        }
        #endregion

        #region ..HeightRequest
        /// <summary>
        /// Keeps the child sizes in step with HeightRequest and mirrors IsEnabled into the
        /// Bluetooth indicator's visibility under its own scope.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string property_name = null)
        {
            base.OnPropertyChanged(property_name);
            
            if(property_name == nameof(this.HeightRequest))
            {
                _handleHeightRequestChanged();
            }

            if(property_name == nameof(this.IsEnabled))
            {
                IconBluetooth.SetIsVisibleScoped("SerialTextEditControl_IsEnabled", this.IsEnabled ? NullableBool.True : NullableBool.False);
            }
        }
        /// <summary>
        /// The entry gets the full height and every icon gets the height minus 4, so a height of 44
        /// gives 40-unit icons.
        /// </summary>
        private void _handleHeightRequestChanged()
        {
            Entry.HeightRequest = HeightRequest;
            IconNfc.SizeRequest = (int)HeightRequest - 4;
            IconBarcode.SizeRequest = (int)HeightRequest - 4;
            IconCopy.SizeRequest = (int)HeightRequest - 4;
            IconBluetooth.WidthRequest = (int)HeightRequest - 4;
            IconBluetooth.HeightRequest = (int)HeightRequest - 4;
        }
        #endregion

        #region ..parent
        /// <summary>
        /// The control is registered as a Bluetooth state handler only while it has a parent.
        /// Registering raises HandleHandlerAdded, which refreshes the indicator, and detaching the
        /// control unregisters it again.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent != null)
            {
                _wrapper.Get<BluetoothService>().AddStateHandler(this);
                return;
            }

            _wrapper.Get<BluetoothService>().RemoveStateHandler(this);
        }
        #endregion

        /// <summary>
        /// Raises TextChangedCommand and then CompletedCommand with the same old and new keys, and
        /// then validates the new key. With no validator the value counts as valid. A validator
        /// that throws is logged, and the value is also treated as valid. The result is stored for
        /// the entry in DeclarationScope, and the Bluetooth indicator's role scope is refreshed
        /// from the current user.
        /// </summary>
        private void _handleValueSelected(OptionSelectedEventArgs e)
        {
            var old_v = (string)e.OldOptionKey;
            var new_v = (string)e.NewOptionKey;

            TextChangedCommand?.Execute(new TextChangedEventArgs(old_v, new_v));
            CompletedCommand?.Execute(new TextChangedEventArgs(old_v, new_v));

            var is_valid = true;

            try
            {
                is_valid = ValidateSerialFunction?.Invoke(e.NewOptionKey.Value) ?? true;
            }
            catch(Exception ex)
            {
                Log.Fatal(ex);
                is_valid = true;
            }

            DeclarationScope.IsValidatable[Entry] = Validatability.Validatable;
            DeclarationScope.IsValid[Entry] = is_valid;

            IconBluetooth.SetIsVisibleScoped("bluetooth-appuser", _wrapper.AuthenticationDetails.CurrentUser.HasRole("bluetooth-appuser") ? NullableBool.True : NullableBool.False);
        }
        public ICommand TextChangedCommand { set; get; }
        public ICommand CompletedCommand { set; get; }


        #region ..public properties
        /// <summary>
        /// The label under which _handleIconCopy puts the text on the clipboard. It is passed
        /// through Translate first.
        /// </summary>
        public string ClipboardLabel { set; get; }  = "Text";
        private bool _hasBarcodeButton = false;
        /// <summary>
        /// Each Has… setter stores its flag and then reapplies all button visibilities through
        /// _updateButtons. By default the NFC button and Bluetooth icon are shown, and the barcode
        /// and copy buttons are hidden.
        /// </summary>
        public bool HasBarcodeButton
        {
            get => _hasBarcodeButton;
            set
            {
                _hasBarcodeButton = value;
                _updateButtons();
            }
        }

        private bool _hasNfcButton = true;
        public bool HasNfcButton
        {
            get => _hasNfcButton;
            set
            {
                _hasNfcButton = value;
                _updateButtons();
            }
        }

        private bool _hasCopyButton = false;
        public bool HasCopyButton
        {
            get => _hasCopyButton;
            set
            {
                _hasCopyButton = value;
                _updateButtons();
            }
        }

        private bool _hasBluetoothIcon = true;
        public bool HasBluetoothIcon
        {
            get => _hasBluetoothIcon;
            set
            {
                _hasBluetoothIcon = value;
                _updateButtons();
            }
        }

        private bool _hasDialogBarcodeButton = true;
        public bool HasDialogBarcodeButton
        {
            get => _hasDialogBarcodeButton;
            set
            {
                _hasDialogBarcodeButton = value;
                _updateButtons();
            }
        }

        public Predicate<string> ValidateSerialFunction { get; set; }
        #endregion

        #region..xaml properties
        /// <summary>
        /// These setters let XAML set values through methods. Each one simply assigns the matching
        /// property, so the property's side effects still run.
        /// </summary>
        public void SetTextFromXaml(string value)
        {
            Text = value;
        }
        public void SetPlaceholderFromXaml(string value)
        {
            Placeholder = value;
        }
        public void SetHasBarcodeButtonFromXaml(bool value)
        {
            HasBarcodeButton = value;
        }
        public void SetHasNfcButtonFromXaml(bool value)
        {
            HasNfcButton = value;
        }
        public void SetHasCopyButtonFromXaml(bool value)
        {
            HasCopyButton = value;
        }
        public void SetHasBluetoothIconFromXaml(bool value)
        {
            HasBluetoothIcon = value;
        }
        public void SetClipboardLabelFromXaml(string value)
        {
            ClipboardLabel = value;
        }
        #endregion

        #region ..public functions
        /// <summary>
        /// Opens the barcode scanner from code, exactly as if the barcode button had been tapped.
        /// </summary>
        public void SendOpenBarcode()
        {
            _handleIconBarcode();
        }
        #endregion

        #region ..private functions
        /// <summary>
        /// Each flag uses its own scope name, so these settings do not overwrite visibility that
        /// other scopes set on the same icon.
        /// </summary>
        private void _updateButtons()
        {
            IconBarcode.SetIsVisibleScoped("_hasBarcodeButton", _hasBarcodeButton ? NullableBool.True : NullableBool.False);
            IconNfc.SetIsVisibleScoped("_hasNfcButton", _hasNfcButton ? NullableBool.True : NullableBool.False);
            IconCopy.SetIsVisibleScoped("_hasCopyButton", _hasCopyButton ? NullableBool.True : NullableBool.False);
            IconBluetooth.SetIsVisibleScoped("_hasBluetoothIcon", _hasBluetoothIcon ? NullableBool.True : NullableBool.False);
        }

        /// <summary>
        /// When the scanner returns no result, an empty string is passed on instead, so
        /// HandleBarcodeScanned never receives null from here.
        /// </summary>
        private void _handleIconBarcode()
        {
            BarcodeScannerDialog.OpenScanner(_window_context, result =>
            {
                HandleBarcodeScanned(result?.Text ?? string.Empty);
            },
            false,
            null);
        }

        /// <summary>
        /// A code that is a valid EAN-13 is rejected with a message telling the user to scan the
        /// serial number instead. Any other code becomes the Text, in upper case. An exception
        /// shows the error to the user and is logged.
        /// </summary>
        public void HandleBarcodeScanned(string code)
        {
            try
            {
                if (EAN_13.IsValid(code))
                {
                    Dialogs.OpenMessageBox(_window_context, "#the scanned barcode is ean please scan serial number.");
                    return;
                }

                Text = code;
            }
            catch (Exception ex)
            {
                Dialogs.OpenMessageBox(_window_context, "#barcode scanning failed try again later".Translate() + "\n\n" + ex);
                Log.Error(ex);
            }
        }

        /// <summary>
        /// On iOS this only shows a message and returns. On other platforms it opens an
        /// NfcScanPage, whose callback stores the read value as Text and navigates back to the
        /// previous page.
        /// </summary>
        private void _handleIconNfc()
        {
            if (global::Platform.Is(OperatingSystem.iOS))
            {
                Dialogs.OpenMessageBox(_window_context, "NFC", "Das Scannen von NFC-Tags wird auf Apple-Geräten zur Zeit aufgrund technischer Restriktionen nicht unterstützt. Bitte nutzen Sie für diese Funktion ein Android-Gerät.");
                return;
            }
            try
            {
                _window_context.GetNavigation().NavigateTo(new NfcScanPage(_window_context, result => {
                    Text = result;
                    _window_context.GetNavigation().NavigateBack();
                }));
            }
            catch (Exception ex)
            {
                Dialogs.OpenMessageBox(_window_context, "Das NFC-Scannen ist fehlgeschlagen. Bitte versuchen Sie es erneut.\n\n" + ex);
                Log.Error(ex);
            }
        }

        private void _handleIconCopy()
        {
            _wrapper.Get<ALVITIA.DeviceInformation.IDeviceService>().CopyToClipboard(ClipboardLabel.Translate(), Text);
        }
        #endregion

        #region ..properties
        /// <summary>
        /// Placeholder and Text both go straight through to the SelectBox. Text returns the
        /// selected key, and setting it stores the upper-cased value as both the key and the
        /// displayed label. For example, setting "ab12" then reads back as "AB12".
        /// </summary>
        public string Placeholder 
        { 
            get => Entry.Placeholder; 
            set => Entry.Placeholder = value; 
        }
        public string Text 
        { 
            get => (string) Entry.SelectedOptionKey; 
            set => Entry.SelectedOption = Option.From((OptionKey)value.ToUpper(), value.ToUpper());
        }
        #endregion

        #region ..private fields
        private readonly IWindowContext _window_context;

        /// <summary>
        /// Null means the Bluetooth state has not been read yet; see _updateBluetoothDeviceReady.
        /// </summary>
        private bool? _is_any_supported_device_ready;
        #endregion

        #region ..auto properties
        public SelectBox Entry { private set; get; }
        public IconButton IconNfc { private set; get; }
        public IconButton IconBarcode { private set; get; }
        public IconButton IconCopy { private set; get; }
        public AnimatedImageControl IconBluetooth { private set; get; }
        #endregion

        #region ..backing fields
        private global::Wrapper _wrapper => _window_context.Wrapper;
        #endregion

        #region ..Layouting
        /// <summary>
        /// Square icons, as wide as the control is high, are stacked from the right in the order
        /// barcode, copy, NFC, and the entry fills what is left. For example, with width 300,
        /// height 40, and barcode and NFC visible: barcode sits at x 260 and the margin becomes 40;
        /// NFC adds 10 to the margin (40 &gt; 10) and sits at 300-50-40 = 210, making the margin
        /// 90. The entry then spans 0 to 210, and Bluetooth is placed at 300-90-40 = 170, over the
        /// right end of the entry.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var icon_size = height;

            var total_width = height;

            var icon_x = 0.0;
            var icon_margin = 0.0;

            if (IconBarcode.IsVisible)
            {
                if (icon_margin > 10) icon_margin += 10;
                IconBarcode.Layout(new Rectangle(width - icon_margin - icon_size, 0, icon_size, total_width));
                icon_margin += icon_size;
            }

            if (IconCopy.IsVisible)
            {
                if (icon_margin > 10) icon_margin += 10;
                IconCopy.Layout(new Rectangle(width - icon_margin - icon_size, 0, icon_size, total_width));
                icon_margin += icon_size;
            }

            if (IconNfc.IsVisible)
            {
                if (icon_margin > 10) icon_margin += 10;
                IconNfc.Layout(new Rectangle(width - icon_margin - icon_size, 0, icon_size, total_width));
                icon_margin += icon_size;
            }

            if (Entry.IsVisible)
            {
                Entry.Layout(new Rectangle(icon_x, 0, width - icon_x - icon_margin, total_width));
            }
            if (IconBluetooth.IsVisible)
            {
                IconBluetooth.Layout(new Rectangle(width - icon_margin - 40, 0, icon_size, total_width));
            }
        }
        #endregion
        #region ..Measure for xaml
        /// <summary>
        /// Always reports 50 by the base element height, whatever the constraints, so the parent
        /// decides the actual width.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(50.0, AppStyle.BaseElementHeight));
        }
        #endregion
    }
}
