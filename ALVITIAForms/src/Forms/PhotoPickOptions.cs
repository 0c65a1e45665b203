namespace ALVITIA.Forms
{
	/// <summary>
	/// Options of picking a photo or video from the gallery (ICameraService.PickPhoto); the
	/// default picks with the platform's defaults.
	/// </summary>
	public struct PhotoPickOptions
	{
	}
}
