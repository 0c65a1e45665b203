/*
 * Opens an RFCOMM serial connection to an Android Bluetooth device and reads the incoming bytes as
 * barcode input. The constructor calls _connect synchronously, records the outcome on the device
 * through TrackStateChange and, on success, starts _loop on a background task. _loop forwards
 * characters to the device's definition until the stream ends or the device leaves the Connected
 * state. It then marks the device Disconnected and closes the native socket.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Runtime;
using Java.Util;

namespace ALVITIA.Forms
{
	public sealed class BluetoothSocket
	{
		private readonly Wrapper _wrapper;
		private readonly BluetoothDevice _device;
		private Android.Bluetooth.BluetoothSocket _native_socket;

		internal BluetoothSocket(BluetoothDevice device, bool is_requested_by_user)
		{
			_wrapper = device.Wrapper;
			_device = device;
			if (_connect())
			{
				// On success, the failure count and failure timestamps are reset and the device's
				// Socket is set to this instance. A socket already stored there is only logged,
				// then replaced.
				device.TrackStateChange(d =>
				{
					d.Mode = BluetoothDeviceMode.SPP;
					d.ConnectionCountSuccessful += 1;
					d.ConnectionCountFailed = 0;
					d.SocketConnectionState = BluetoothSocketConnectionState.Connected;
					d.ConnectionTimestampsSuccessful = d.ConnectionTimestampsSuccessful.Add(UnixTimestamp.Now);
					d.ConnectionTimestampsFailed = d.ConnectionTimestampsFailed.Clear();
					if (d.Socket != null)
					{
						Log.Fatal($"This should never happen. There is already a socket in the class property. {Environment.StackTrace} \n \nThis socket: {this} \n \nother socket: {d.Socket}");
					}
					d.Socket = this;
				});

				// The read loop runs on a thread-pool task that is not awaited, so the constructor
				// returns while reading goes on.
				var task = Task.Run(() =>
				{
					_loop();
				});
				Tasks.Forget(task);
			}
			else
			{
				// A failed attempt raises the failure count, records the time and clears the
				// device's Socket, leaving the success history as it was.
				device.TrackStateChange(d =>
				{
					d.ConnectionCountFailed += 1;
					d.SocketConnectionState = BluetoothSocketConnectionState.ConnectionFailed;
					d.ConnectionTimestampsFailed = d.ConnectionTimestampsFailed.Add(UnixTimestamp.Now);
					d.Socket = null;
				});
			}
		}

		/// <summary>
		/// Yields lazily, in this order: the createRfcommSocket method called through JNI with
		/// MY_UUID_POSITION as its int argument, then its insecure variant, then one insecure
		/// service-record socket for each UUID the device reports. Each key is the value _connect
		/// stores in SocketConnectionFunction.
		/// </summary>
		private IEnumerable<(string key, string display, Func<Android.Bluetooth.BluetoothSocket> func)> _getConnectionFunctions()
		{
			const int MY_UUID_POSITION = 1;

			yield return ("createRfcommSocket", "with reflection with 'createRfcommSocket'", () =>
			{
				var method_id = JNIEnv.GetMethodID(_device.NativeDevice.Class.Handle, "createRfcommSocket", "(I)Landroid/bluetooth/BluetoothSocket;");
				return Java.Lang.Object.GetObject<Android.Bluetooth.BluetoothSocket>(JNIEnv.CallObjectMethod(_device.NativeDevice.Handle, method_id, new JValue[] { new JValue(MY_UUID_POSITION) }), JniHandleOwnership.TransferLocalRef);
			});

			yield return ("createInsecureRfcommSocket", "with reflection with 'createInsecureRfcommSocket'", () =>
			{
				var method_id = JNIEnv.GetMethodID(_device.NativeDevice.Class.Handle, "createInsecureRfcommSocket", "(I)Landroid/bluetooth/BluetoothSocket;");
				return Java.Lang.Object.GetObject<Android.Bluetooth.BluetoothSocket>(JNIEnv.CallObjectMethod(_device.NativeDevice.Handle, method_id, new JValue[] { new JValue(MY_UUID_POSITION) }), JniHandleOwnership.TransferLocalRef);
			});

			// A null from GetUuids is treated as no UUIDs.
			foreach(var uuid_info in _device.NativeDevice.GetUuids() ?? Array.Empty<Android.OS.ParcelUuid>())
			{
				var uuid = uuid_info.Uuid;
				yield return ($"uuid:{uuid}", $"with uuid {uuid}", () =>
				{
					return _device.NativeDevice.CreateInsecureRfcommSocketToServiceRecord(uuid);
				});
			}
		}

		private bool _connect()
		{
			bool result = false;

			try
			{
				Log.Information($"Bluetooth Socket: try to create socket to device '{_device.Name}': {_device}");
				var functions_all = _getConnectionFunctions().ToArray();
				var functions_used = functions_all;

				var func_saved_key = _device.SocketConnectionFunction;
				if (!string.IsNullOrEmpty(func_saved_key))
				{
					// FirstOrDefault on a tuple gives a default tuple whose display is null, so a
					// saved key that no longer matches keeps all functions in use. For example,
					// with 'uuid:X' saved while the device now reports only 'uuid:Y', both JNI
					// methods and the uuid:Y one are tried.
					var func_saved_description = functions_all.FirstOrDefault(f => f.key == func_saved_key).display;
					if (func_saved_description != null)
					{
						// When the saved key matches, only that one function is tried, so if it
						// fails no other method is attempted in this call.
						functions_used = new[] { (func_saved_key, func_saved_description, functions_all.First(f => f.key == func_saved_key).func) };
					}
				}

				var i = 0;
				var length = functions_used.Length;
				foreach (var (key, display, func) in functions_used)
				{
					// Once a socket has connected, the remaining entries are skipped instead of
					// leaving the loop.
					if (_native_socket != null)
					{
						continue;
					}

					Log.Information($"Bluetooth Socket: [func {i} of {length}]: try to create socket to device {display}...");
					Android.Bluetooth.BluetoothSocket native_socket = null;

					try
					{
						// A failing function or Connect call is logged as a warning and the next
						// function is tried.
						native_socket = func();
						if (native_socket != null)
						{
							Log.Information($"Bluetooth Socket: [func {i} of {length}]: connect to socket to device '{_device.Name}': {display}... (native_socket = {native_socket})");

							native_socket.Connect();

							Log.Information($"Bluetooth Socket: [func {i} of {length}]: connected to socket to device '{_device.Name}': {display}... (native_socket = {native_socket})");

							result = true;
							_native_socket = native_socket;

							// The working key is saved so the next connection tries only this
							// method.
							_device.TrackStateChange(d => d.SocketConnectionFunction = key);
						}
						else
						{
							Log.Warning($"Bluetooth Socket: [func {i} of {length}]: connection function failed for socket to device '{_device.Name}': {display}. (native_socket = {native_socket})");
						}
					}
					catch (Exception e)
					{
						Log.Warning($"Bluetooth Socket: [func {i} of {length}]: connection failed to socket to device '{_device.Name}': {display}: {e}");
					}
					i++;
				}
			}
			catch (Exception e)
			{
				Log.Fatal($"Bluetooth Socket: _connect failed: {e}");
			}

			Log.Information($"Bluetooth Socket: result of creating socket to device => {result}");
			return result;
		}

		private void _loop()
		{
			Log.Information("Bluetooth Socket: _loop: start.");
			Log.Information("Bluetooth Socket: _loop: before try.");
			try
			{
				var input_stream = _native_socket.InputStream;
				var output_stream = _native_socket.OutputStream;

				Log.Information("Bluetooth Socket: _loop: while: start.");
				// The state is checked only between bytes. ReadByte blocks, so a state change made
				// elsewhere stops the loop only after the next byte arrives or the stream ends.
				while (_device.SocketConnectionState == BluetoothSocketConnectionState.Connected)
				{
					Log.Information("Bluetooth Socket: _loop: while: read byte...");
					var i = input_stream.ReadByte();
					Log.Information($"Bluetooth Socket: {nameof(_loop)}: while: read byte => {i}");
					if (i == -1)
					{
						Log.Information("Bluetooth Socket: _loop: received byte -1. stop loop.");
						break;
					}

					// Each byte becomes one char, so multi-byte encodings are not decoded. CR and
					// LF each count as Enter, so a CRLF line ending triggers two Enter events.
					var c = (char)i;
					if (c == '\n' || c == '\r')
					{
						_device.Definition.HandleBarcodeEnterReceived(_device);
					}
					else
					{
						_device.Definition.HandleBarcodeCharReceived(_device, c);
					}
				}
				Log.Information("Bluetooth Socket: _loop: while: stop.");

				_device.TrackStateChange(d => d.SocketConnectionState = BluetoothSocketConnectionState.Disconnecting);
			}
			catch (Exception e)
			{
				// Reading from a socket closed elsewhere throws, and this message is logged as a
				// normal end, not a failure.
				if (e.Message.Contains("bt socket closed, read return: -1"))
				{
					Log.Information("Bluetooth Socket: loop ended because socket was closed: " + e.Message);
				}
				else
				{
					Log.Fatal($"Bluetooth Socket: _loop failed: {e}");
				}
			}
			Log.Information("Bluetooth Socket: _loop: after try.");

			// This runs after both normal and exceptional loop exits, so the device is marked
			// Disconnected with no Socket before the native socket is closed.
			_device.TrackStateChange(d =>
			{
				d.SocketConnectionState = BluetoothSocketConnectionState.Disconnected;
				d.Socket = null;
			});

			try
			{
				Log.Information("Bluetooth Socket: _loop: dispose socket...");
				_native_socket?.Close();
				_native_socket?.Dispose();
				Log.Information("Bluetooth Socket: _loop: disposed socket.");
			}
			catch (Exception e)
			{
				Log.Fatal($"Bluetooth Socket: after loop: Dispose of native socket failed: {e}");
			}
		}
	}
}
