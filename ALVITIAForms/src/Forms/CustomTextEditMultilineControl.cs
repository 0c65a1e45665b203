using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A multi-line text field drawn as wrapped text (SkiaCustomTextEditMultilineControlRenderer).
	/// </summary>
	public class CustomTextEditMultilineControl : TextEditBaseControl, IButtonController
	{
		/// <summary>
		/// Applied to every new CustomTextEditMultilineControl; the app's style sets it.
		/// </summary>
		public static Action<CustomTextEditMultilineControl> DefaultStyle = v => { };

		public CustomTextEditMultilineControl(IWindowContext window_context) : base(window_context)
		{
			DefaultStyle(this);
		}

		/// <summary>
		/// Run when the field is clicked (while enabled), for fields that are filled by a dialog.
		/// </summary>
		public ICommand ClickedCommand { get; set; }

		void IButtonController.SendClicked()
		{
			if (IsEnabled)
			{
				ClickedCommand.ExecuteCommandAsync(this).Forget();
			}
		}

		void IButtonController.SendPressed()
		{
		}

		void IButtonController.SendReleased()
		{
		}
	}
}
