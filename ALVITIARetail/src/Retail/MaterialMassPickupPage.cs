/*
 * Shows a full-page barcode pickup view for a shop. It wraps a MaterialMassPickupControl in a
 * floating action button container that holds the control's own buttons, and it passes every
 * barcode the page receives on the worker thread to that control.
 */
using Android;
using ALVITIA.AppFramework;
using ALVITIA.AppFramework.Translation;
using ALVITIA.Barcode;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Models;
using Markdig.Extensions.TaskLists;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions("material-appuser")]
    public class MaterialMassPickupPage : PageControl, IBarcodeEventHandler
    {
        private readonly MaterialMassPickupControl _pickup_mass_control;

        public MaterialMassPickupPage(IWindowContext window_context, ShopModel shop) : base(window_context, "#scan barcode".Translate())
        {
            _pickup_mass_control = new MaterialMassPickupControl(window_context, shop);
            // The control with its button for typing a barcode in.
            var fab_container = new FloatingActionButtonContainer(window_context) { Content = _pickup_mass_control };
            // Buttons are added in the order the control returns them.
            foreach (var fab in _pickup_mass_control.GetFloatingActionButtons())
                fab_container.AddFab(fab);
            Content = fab_container;
        }

        BarcodeHandleResult IBarcodeEventHandler.TryHandleBarcodeOnWorkerThread(BluetoothDeviceDefinition device_definition, BluetoothDevice device, string code)
        {
            // The control's result is returned unchanged, so the control alone decides whether the
            // code counts as handled.
            return ((IBarcodeEventHandler)_pickup_mass_control).TryHandleBarcodeOnWorkerThread(device_definition, device, code);
        }
    }
}
