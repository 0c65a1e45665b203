using ALVITIA.Forms;
using ALVITIA.Xaml;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	/// <summary>
	/// The XAML step's part of EntryDialog: the x:Name fields and the XAML constructor; the elements
	/// are built from EntryDialog.xaml (ALVITIA.Xaml.XamlViewBuilder).
	/// </summary>
	public partial class EntryDialog : DialogControl
	{
		private Grid grid;
		private TextControl text_title;
		private TextControl text_message;
		private TextEditControl entry;
		private TextButton button_accept;
		private TextButton button_cancel;

		private EntryDialog(XamlParamaters xaml_parameters, string title)
			: base(xaml_parameters.GetWindowContext(), title)
		{
			XamlViewBuilder.Build(this, xaml_parameters.GetWindowContext());
		}
	}
}
