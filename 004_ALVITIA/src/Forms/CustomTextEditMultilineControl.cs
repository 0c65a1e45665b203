using System;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A multi-line text field drawn as wrapped text (SkiaCustomTextEditMultilineControlRenderer).
	/// </summary>
	public class CustomTextEditMultilineControl : TextEditBaseControl
	{
		/// <summary>
		/// Applied to every new CustomTextEditMultilineControl; the app's style sets it.
		/// </summary>
		public static Action<CustomTextEditMultilineControl> DefaultStyle = v => { };

		public CustomTextEditMultilineControl(IWindowContext window_context) : base(window_context)
		{
			DefaultStyle(this);
		}
	}
}
