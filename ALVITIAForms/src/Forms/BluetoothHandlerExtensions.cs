/*
 * Uses the same relay-then-handler routing as the barcode events, here for Bluetooth events. Each
 * information log is written only when BluetoothExtensions.HasDebug() is true and silent is false,
 * and silent is passed down to every nested call.
 */
using System;

namespace ALVITIA.Forms
{
	public static class BluetoothHandlerExtensions
	{
		public static BluetoothHandleResult RecursiveBluetoothEvent(this IBluetoothEventHandlerBase possible_handler, string name, Func<IBluetoothEventHandler, BluetoothHandleResult> action, bool silent)
		{
			try
			{
				// The debug flag affects logging only; routing and results are the same either
				// way.
				var has_debug = BluetoothExtensions.HasDebug();

				if (possible_handler is IBluetoothEventRelay relay)
				{
					if (has_debug)
					{
						if (!silent)
						{
							Log.Information($"{nameof(RecursiveBluetoothEvent)}: {possible_handler.GetType().FullName} (as relay) received bluetooth event: {name}");
						}
					}

					// Children are searched depth-first before the relay's own handler, and the
					// first Handled ends the search. The returned value does not tell PassThrough
					// apart from Unhandled.
					foreach (var bluetooth_handler in relay.GetBluetoothHandlers())
					{
						// Only a relay that lists itself is skipped.
						if (bluetooth_handler != relay)
						{
							var result = RecursiveBluetoothEvent(bluetooth_handler, name, action, silent);
							if (result == BluetoothHandleResult.Handled)
							{
								return result;
							}
						}
					}
				}

				if (possible_handler is IBluetoothEventHandler handler)
				{
					if (has_debug)
					{
						if (!silent)
						{
							Log.Information($"{nameof(RecursiveBluetoothEvent)}: {possible_handler.GetType().FullName} (as handler) received bluetooth event: {name}");
						}
					}

					var result = HandleBluetoothEvent(handler, name, action, silent);
					if (result == BluetoothHandleResult.Handled)
					{
						return result;
					}
				}

				return BluetoothHandleResult.Unhandled;
			}
			catch (Exception e)
			{
				// Failures are logged whatever the silent and debug flags say, and become
				// Unhandled so the caller keeps going.
				Log.Fatal($"{nameof(RecursiveBluetoothEvent)} on {possible_handler?.GetType().FullName} failed: bluetooth event: {name}: {e}");
				return BluetoothHandleResult.Unhandled;
			}
		}

		public static BluetoothHandleResult HandleBluetoothEvent(IBluetoothEventHandler handler, string name, Func<IBluetoothEventHandler, BluetoothHandleResult> action, bool silent)
		{
			try
			{
				var has_debug = BluetoothExtensions.HasDebug();

				if (has_debug)
				{
					if (!silent)
					{
						Log.Information($"{nameof(HandleBluetoothEvent)}: {handler.GetType().FullName} received bluetooth event: {name}");
					}
				}
				// The result is returned as the action gave it; the switch below only logs it.
				var result = action(handler);
				switch (result)
				{
					case BluetoothHandleResult.Handled:
						if (has_debug)
						{
							if (!silent)
							{
								Log.Information($"{nameof(HandleBluetoothEvent)}: {handler.GetType().FullName} could handle bluetooth event: {name}");
							}
						}
						break;

					case BluetoothHandleResult.PassThrough:
						if (has_debug)
						{
							if (!silent)
							{
								Log.Information($"{nameof(HandleBluetoothEvent)}: {handler.GetType().FullName} passed through bluetooth event: {name}");
							}
						}
						break;

					case BluetoothHandleResult.Unhandled:
						if (has_debug)
						{
							if (!silent)
							{
								Log.Information($"{nameof(HandleBluetoothEvent)}: {handler.GetType().FullName} could not handle bluetooth event: {name}");
							}
						}
						break;
				}

				return result;
			}
			catch (Exception e)
			{
				// An exception thrown by the action is reported as Unhandled and is never
				// rethrown.
				Log.Fatal($"{nameof(HandleBluetoothEvent)} on {handler?.GetType().FullName} failed: bluetooth event: {name}: {e}");
				return BluetoothHandleResult.Unhandled;
			}
		}
	}
}
