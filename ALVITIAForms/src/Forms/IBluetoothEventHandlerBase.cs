namespace ALVITIA.Forms
{
	/// <summary>
	/// Something Bluetooth events are offered to: a handler (IBluetoothEventHandler) or a relay
	/// that passes them on (IBluetoothEventRelay).
	/// </summary>
	public interface IBluetoothEventHandlerBase
	{
	}
}
