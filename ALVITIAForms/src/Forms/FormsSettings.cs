/*
 * Central set of settings keys for the forms layer. Each key is a static readonly SettingsKey made
 * from a dotted string through an implicit conversion from string. Code that reads a setting and
 * code that writes it share these fields, so both use the same key text.
 */
namespace ALVITIA.Forms
{
    public static class FormsSettings
    {
        public static readonly ALVITIA.Standard.SettingsKey DebugDatabaseThread = "debug.databasethread";

        public static readonly ALVITIA.Standard.SettingsKey TargetFpsWhenRendering = "form.targetfps.rendering";

        public static readonly ALVITIA.Standard.SettingsKey DebugModeView = "debug.view";

        public static readonly ALVITIA.Standard.SettingsKey DebugModeList = "debug.list";

        public static readonly ALVITIA.Standard.SettingsKey MenuTabPanelEnhancedLayout = "menu.tabpanel.enhancedlayout";

        public static readonly ALVITIA.Standard.SettingsKey AppWebRestrictionHandling = "form.appwebrestrictionhandling";

        public static readonly ALVITIA.Standard.SettingsKey AppLauncherBadgeCountEnabled = "applauncher.badgecount.enabled";

        public static readonly ALVITIA.Standard.SettingsKey AppLauncherBadgeCountValue = "applauncher.badgecount.value";

        /// <summary>
        /// Unlike the fields, this builds a new key on each call from the index; for example, index
        /// 3 gives "serializedstate.data.3". A series of entries can therefore be stored under
        /// numbered keys.
        /// </summary>
        public static Standard.SettingsKey SerializedStateData(int index) => $"serializedstate.data.{index}";

        public static readonly ALVITIA.Standard.SettingsKey BluetoothShowAllDevices = "bluetooth.showalldevices";

        public static readonly ALVITIA.Standard.SettingsKey BluetoothSoundsEnabled = "bluetooth.sounds.enabled";

        public static readonly ALVITIA.Standard.SettingsKey BluetoothDebugEnabled = "bluetooth.debug";

        public static readonly ALVITIA.Standard.SettingsKey BluetoothDebugDeviceDetectionEnabled = "bluetooth.debug.devicedetectoon";

        public static readonly ALVITIA.Standard.SettingsKey BluetoothEnabled = "bluetooth.enabled";

        public static readonly ALVITIA.Standard.SettingsKey SerializedStateDebug = "serializedstate.debug";

        public static readonly ALVITIA.Standard.SettingsKey SerializedStateIndex = "serializedstate.index";

        public static readonly ALVITIA.Standard.SettingsKey DebugValidationDiagnostics = "debug.validationdiagnostics";
    }
}
