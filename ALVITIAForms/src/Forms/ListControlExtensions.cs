namespace ALVITIA.Forms
{
	/// <summary>
	/// Settings of the list controls.
	/// </summary>
	public static class ListControlExtensions
	{
		/// <summary>
		/// Whether list cells are drawn in frames (FrameCellControl); read once per wrapper.
		/// </summary>
		public static readonly ALVITIA.Standard.SettingsKey ListUseCellFrames = "list.usecellframes";
	}
}
