using System;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A single-line edit field (drawn by SkiaTextEditControlRenderer).
	/// </summary>
	public class TextEditControl : TextEditBaseControl
	{
		/// <summary>
		/// Applied to every new TextEditControl; the app's style sets it.
		/// </summary>
		public static Action<TextEditControl> DefaultStyle = v => { };

		public ALVITIA.Forms.Properties.ControlTransparency Transparency
		{
			get => ALVITIA.Forms.Properties.ColorProperties.GetTransparency(this);
			set => ALVITIA.Forms.Properties.ColorProperties.SetTransparency(this, value);
		}

		public TextEditControl(IWindowContext window_context) : base(window_context)
		{
			DefaultStyle(this);
		}
	}
}
