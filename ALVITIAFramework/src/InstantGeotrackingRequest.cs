using System;

namespace ALVITIA.Framework
{
	/// <summary>
	/// One-shot bridge: a location provider calls SendLocationChanged or SendHandlerDestroyed, and
	/// subscribers stop waiting on either event.
	/// </summary>
	public sealed class InstantGeotrackingRequest
	{
		public event EventHandler<PortableLocation> LocationChanged;
		public event EventHandler HandlerDestroyed;


		public bool OpenSettingsIfDisabled;


		public InstantGeotrackingRequest()
		{
		}


		public void SendLocationChanged(PortableLocation location)
		{
			this.LocationChanged?.Invoke(this, location);
		}
		public void SendHandlerDestroyed()
		{
			this.HandlerDestroyed?.Invoke(this, EventArgs.Empty);
		}
	}
}
