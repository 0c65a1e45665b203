using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public static class ViewExtensions
	{
		/// <summary>
		/// The text a view shows: a framework text control's text, a label's or a button's; null
		/// for other views.
		/// </summary>
		public static string GetText(this View view)
		{
			switch (view)
			{
				case TextAbstractControl text_control:
					return text_control.GetText();
				case Label label:
					return label.Text;
				case TextButton button:
					return button.Text;
				default:
					return null;
			}
		}

		/// <summary>
		/// The colour a pressed control shows: darker.
		/// </summary>
		public static Color ToPressedColor(this Color color) => color.AddLuminosity(-0.1);

		/// <summary>
		/// The colour a hovered control shows: a little lighter.
		/// </summary>
		public static Color ToHoveredColor(this Color color) => color.AddLuminosity(0.05);
	}
}
