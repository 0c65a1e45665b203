/*
 * Routes a barcode event through a tree of relays and handlers until one reports Handled, logging
 * each step and turning any exception into Unhandled.
 */
using System;

namespace ALVITIA.Forms
{
	public static class BarcodeHandlerExtensions
	{
		/// <summary>
		/// The search is depth-first: a relay's children are tried in the order GetBarcodeHandlers
		/// yields them, and only then is the relay itself tried as a handler. The first Handled
		/// result stops the search. PassThrough and Unhandled both let it continue, and any result
		/// other than Handled comes back as Unhandled.
		/// </summary>
		public static BarcodeHandleResult RecursiveBarcodeEvent(this IBarcodeEventHandlerBase possible_handler, string name, Func<IBarcodeEventHandler, BarcodeHandleResult> action)
		{
			try
			{
				if (possible_handler is IBarcodeEventRelay relay)
				{
					Log.Information($"{nameof(RecursiveBarcodeEvent)}: {possible_handler.GetType().FullName} (as relay) received barcode event: {name}");

					foreach (var barcode_handler in relay.GetBarcodeHandlers())
					{
						// This check only skips a relay that lists itself.
						if (barcode_handler != relay)
						{
							var result = RecursiveBarcodeEvent(barcode_handler, name, action);
							if (result == BarcodeHandleResult.Handled)
							{
								return result;
							}
						}
					}
				}

				if (possible_handler is IBarcodeEventHandler handler)
				{
					Log.Information($"{nameof(RecursiveBarcodeEvent)}: {possible_handler.GetType().FullName} (as handler) received barcode event: {name}");

					var result = HandleBarcodeEvent(handler, name, action);
					if (result == BarcodeHandleResult.Handled)
					{
						return result;
					}
				}

				return BarcodeHandleResult.Unhandled;
			}
			catch (Exception e)
			{
				// A throw inside a child's call is caught within that call, so its siblings still
				// run. A throw from the enumeration itself ends the search for this relay.
				Log.Fatal($"{nameof(RecursiveBarcodeEvent)} on {possible_handler?.GetType().FullName} failed: barcode event: {name}: {e}");
				return BarcodeHandleResult.Unhandled;
			}
		}

		public static BarcodeHandleResult HandleBarcodeEvent(IBarcodeEventHandler handler, string name, Func<IBarcodeEventHandler, BarcodeHandleResult> action)
		{
			try
			{
				Log.Information($"{nameof(HandleBarcodeEvent)}: {handler.GetType().FullName} received barcode event: {name}");
				// The action's result is returned unchanged, PassThrough included; the switch
				// below only logs it.
				var result = action(handler);
				switch (result)
				{
					case BarcodeHandleResult.Handled:
						Log.Information($"{nameof(HandleBarcodeEvent)}: {handler.GetType().FullName} could handle barcode event: {name}");
						break;

					case BarcodeHandleResult.PassThrough:
						Log.Information($"{nameof(HandleBarcodeEvent)}: {handler.GetType().FullName} passed through barcode event: {name}");
						break;

					case BarcodeHandleResult.Unhandled:
						Log.Information($"{nameof(HandleBarcodeEvent)}: {handler.GetType().FullName} could not handle barcode event: {name}");
						break;
				}

				return result;
			}
			catch (Exception e)
			{
				Log.Fatal($"{nameof(HandleBarcodeEvent)} on {handler?.GetType().FullName} failed: barcode event: {name}: {e}");
				return BarcodeHandleResult.Unhandled;
			}
		}
	}
}
