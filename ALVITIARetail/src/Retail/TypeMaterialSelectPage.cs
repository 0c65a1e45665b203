/*
 * Shows the type-material picker with a search bar and lets a barcode scan jump straight to a
 * final selection by matching the code against the EAN of the picker server's type materials.
 */
using System;
using Xamarin.Forms;
using ALVITIA.Zebra;
using ALVITIA.Framework;
using System.Collections.Immutable;
using System.Collections.Concurrent;
using ALVITIA.Forms;
using ALVITIA.Models;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions("material-appuser")]
    public sealed class TypeMaterialSelectPage : SelectPage<TypeMaterialSelectOptions, ListTypeMaterialModel>, IBarcodeEventHandler
	{
		public TypeMaterialSelectPage(IWindowContext window_context , TypeMaterialSelectOptions options ) : base( window_context , options , true )
		{
			try
			{
				_searchbar.Placeholder = "#search";
			}
			catch(Exception ex)
			{
				Log.Error(ex);
				Dialogs.OpenMessageBox ( _window_context , ex );
			}
		}

		BarcodeHandleResult IBarcodeEventHandler.TryHandleBarcodeOnWorkerThread(BluetoothDeviceDefinition device_definition, BluetoothDevice device, string code)
		{
			// The lookup and selection run later on the main thread, while the scanner thread
			// returns at once.
			MainThread.Of(_wrapper).BeginInvokeOnMainThread(async ()=>
			{
				// Compares EAN and code after ToUpper and reads CachedData rather than the
				// unfiltered set, so in_app is not checked here.
				var server_id = this._options.ServerId;
				//search material ean in database
				var type_material = _wrapper.Get<ListTypeMaterialService>().CachedData.GetRow ( row => row.server_id == server_id && row.type_material_ean.ToUpper() == code.ToUpper() );
				if( type_material != null )
				{
					await _options.HandleFinalModelSelectedAsync(type_material);
				}
			});

			// Reported as processed even when no row matches, in which case nothing else happens.
			return BarcodeHandleResult.Processed_PreventAnyDefaultHandling;
		}
	}
}
