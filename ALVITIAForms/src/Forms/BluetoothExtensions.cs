/*
 * Holds process-wide Bluetooth flags in static fields; the getters return the cached values, which
 * stay false until UpdateDebug first runs. UpdateDebug reloads them from settings and the current
 * user's roles. CheckEnabled, on the main thread, refreshes the flags and runs the action when
 * Bluetooth is enabled. Otherwise it asks the user, and on yes it stores the setting, refreshes
 * the flags and runs the action.
 */
namespace ALVITIA.Forms
{
    public static class BluetoothExtensions
    {
        static bool _use_enabled = false;
        static bool _use_debug = false;
        static bool _use_debug_devicedetection = false;
        static bool _use_sounds = false;

        public static bool IsEnabled()
        => _use_enabled;

        public static bool HasDebug()
        => _use_debug;

        public static bool HasDebugDeviceDetection()
        => _use_debug_devicedetection;

        public static bool HasSounds()
        => _use_sounds;

        public static void UpdateDebug(this Wrapper wrapper)
        {
            // Enabled defaults to false, while sounds (next line) default to true.
            _use_enabled = (bool)wrapper.Settings().GetOrEnsureExists(FormsSettings.BluetoothEnabled, () => false);
            _use_sounds = (bool)wrapper.Settings().GetOrEnsureExists(FormsSettings.BluetoothSoundsEnabled, () => true);
            // Debug is on if the user has either role or the debug setting is true.
            _use_debug = wrapper.AuthenticationDetails.CurrentUser.HasRole("bluetooth-superadmin", "bluetooth-debug") || (bool)wrapper.Settings().Get(FormsSettings.BluetoothDebugEnabled);
            _use_debug_devicedetection = (bool)wrapper.Settings().Get(FormsSettings.BluetoothDebugDeviceDetectionEnabled);
        }

        public static void CheckEnabled(IWindowContext window_context, System.Action a)
        {
            var wrapper = window_context.Wrapper;
            
            MainThread.Of(wrapper).BeginInvokeOnMainThread(() =>
            {
                // The flags are refreshed on every call, so a setting changed elsewhere is picked
                // up before the decision.
                UpdateDebug(wrapper);
                if (_use_enabled)
                {
                    a();
                }
                else
                {
                    var parameters = new ConfirmDialogParameters(window_context)
                    {
                        Title = "#bluetooth",
                        Message = "#bluetooth enable ask user message",
                        ButtonConfirm = "#yes",
                        ButtonCancel = "#no",
                        HandleResult = res =>
                        {
                            // On no, the action is dropped and the setting stays unchanged.
                            if (res)
                            {
                                // Queued to the main thread again because the dialog callback's
                                // thread is not guaranteed here.
                                MainThread.Of(wrapper).BeginInvokeOnMainThread(() =>
                                {
                                    wrapper.Settings().Set(FormsSettings.BluetoothEnabled, true);
                                    UpdateDebug(wrapper);
                                    a();
                                });
                            }
                        }
                    };
                    Dialogs.OpenConfirmDialog(parameters);
                }
            });
        }
    }
}
