using System;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A multi-line edit field.
	/// </summary>
	public class TextEditMultilineControl : TextEditBaseControl
	{
		/// <summary>
		/// Applied to every new TextEditMultilineControl; the app's style sets it.
		/// </summary>
		public static Action<TextEditMultilineControl> DefaultStyle = v => { };

		public TextEditMultilineControl(IWindowContext window_context) : base(window_context)
		{
			DefaultStyle(this);
		}
	}
}
